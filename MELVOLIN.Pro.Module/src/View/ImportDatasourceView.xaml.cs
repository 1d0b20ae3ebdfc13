/*
 * Code-behind for a window in which the user picks a table source from a tree and sees that
 * source's query control beside it. The view creates its own ImportDatasourceViewModel and keeps
 * its SelectedTablesource in step with the tree.
 */
using ArcGIS.Desktop.Framework.Controls;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.Pro.Module.ViewModel;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// Interaction logic for ImportDatasourceView.xaml
    /// </summary>
    public partial class ImportDatasourceView
    {
        private readonly ImportDatasourceViewModel _viewModel;

        public ImportDatasourceView()
        {
            InitializeComponent();
            _viewModel = new ImportDatasourceViewModel();
            DataContext = _viewModel;
        }

        /// <summary>
        /// Any node that is not a MelvolinTablesource, or no node at all, clears both the query
        /// panel and the selection.
        /// </summary>
        private void TreeViewSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(e.NewValue is MelvolinTablesource tableSource))
            {
                QueryView.Content = null;
                _viewModel.SelectedTablesource = null;
                return;
            }

            QueryView.Content = tableSource.QueryControl;
            _viewModel.SelectedTablesource = tableSource;
        }
    }
}
