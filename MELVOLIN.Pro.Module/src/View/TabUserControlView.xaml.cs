/*
 * Code-behind for a tab's user control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// Interaction logic for TabUserControl.xaml
    /// </summary>
    public partial class TabUserControlView : UserControl
    {
        public TabUserControlView()
        {
            InitializeComponent();
        }
    }
}
