using System.Windows.Controls;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// Interaction logic for TableViewMapPaneView.xaml
    /// </summary>
    public partial class TableViewMapPaneView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the pane holds no state of its own.
        /// </summary>
        public TableViewMapPaneView()
        {
            InitializeComponent();
        }
    }
}
