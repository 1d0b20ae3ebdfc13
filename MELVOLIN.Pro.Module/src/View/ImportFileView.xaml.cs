/*
 * Hands the window's Close method to the XAML-created ImportFileViewModel, so the view model can
 * close its window.
 */
using System.Windows;
using ArcGIS.Desktop.Framework.Controls;
using MELVOLIN.Pro.Module.ViewModel;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// Interaction logic for ImportFileView.xaml
    /// </summary>
    public partial class ImportFileView
    {
        public ImportFileView()
        {
            // Must run first, because it creates the DataContext that the next statement casts and
            // dereferences.
            InitializeComponent();
            ((ImportFileViewModel)DataContext).CloseAction = Close;
        }
    }
}
