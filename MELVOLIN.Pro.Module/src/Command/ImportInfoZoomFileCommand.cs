/*
 * Opens the file named by the command parameter in a new tab. The view model passed at
 * construction gets the file's name as its source, a user control is built on it and wrapped in a
 * tab, and the file is loaded into the view model before the tab is shown. CanExecute is false for
 * a null, empty or missing file, while Execute throws only for a null or empty name.
 */
namespace MELVOLIN.Pro.Module.Command
{
    using Model;
    using NLog;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Input;
    using MELVOLIN.Pro.Module.View;
    using ViewModel;
    using MELVOLIN.WPF.UI.View;
    using MELVOLIN.WPF.UI.ViewModel;

    internal class ImportInfoZoomFileCommand : ICommand
    {
        private readonly MelvolinUserControlViewModel _viewModel;
        private readonly Logger _logger;

        internal ImportInfoZoomFileCommand(MelvolinUserControlViewModel viewModel)
        {
            _viewModel = viewModel;
            _logger = LogManager.GetCurrentClassLogger();
        }

        public bool CanExecute(object parameter)
        {
            var fileName = parameter as string;
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            return File.Exists(fileName);
        }

        public void Execute(object parameter)
        {
            var fileName = parameter as string;
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("File name expected!");
            }

            // For example, "C:\data\a.txt" gives "a.txt", which is used as both the source name
            // and the tab header.
            var sourceName = Path.GetFileName(fileName);
            // The same view model serves every tab this command creates, so each call overwrites
            // its SourceName.
            _viewModel.SourceName = sourceName;
            var view = new MelvolinUserControl(_viewModel);
            var tabItem = new MelvolinTabItem { Header = sourceName, MelvolinView = view };

            var tableViewsViewModel = MelvolinModule.Current.TableViewsViewModel;
            // The tab is added before loading; on a COMException it is logged, the tab removed again
            // and the view model refreshed, while other exceptions propagate and leave the tab in
            // place.
            tableViewsViewModel.AddTabItem(tabItem, true);

            try
            {
                _viewModel.LoadFile(fileName, true, false, true);
                tableViewsViewModel.ShowTabItem(tabItem);
            }
            catch (COMException ex)
            {
                _logger.Error(ex.Message);
                tableViewsViewModel.RemoveTabItem(tabItem);
                _viewModel.Refresh();
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
