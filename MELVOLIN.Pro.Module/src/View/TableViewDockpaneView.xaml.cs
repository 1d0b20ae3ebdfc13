/*
 * Code-behind for the dockpane that accepts one dropped file and opens it as a new tab. The drag
 * handler chooses a copy or move effect. The drop handler builds a view model, a user control and
 * a tab item, adds the tab at once, and then loads the file on a worker thread. A continuation on
 * the UI thread either shows the finished tab or removes it again when loading threw.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NLog;
using MELVOLIN.Pro.Module.ViewModel;
using MELVOLIN.WPF.UI.View;
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// Interaction logic for TableViewDockpane.xaml
    /// </summary>
    public partial class TableViewDockpaneView : UserControl
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public TableViewDockpaneView()
        {
            InitializeComponent();
            // The two column headers are set from resource strings here, after InitializeComponent
            // has created the named columns.
            QualityColumn.Header = Module.Resources.DockPaneResources.CompletenessColumnName;
            AttributeColumn.Header = Module.Resources.DockPaneResources.AttributeColumnName;
        }

        private void MelvolinViewDragEntered(object sender, DragEventArgs e)
        {
            
            // Only a drag of exactly one file gets an effect; for two or more files, or for data
            // that is not a file drop, e.Effects is left as it arrived.
            if (e.Data.GetData(DataFormats.FileDrop) is string[] fileNames && 1 == fileNames.Length)
            {
                // Holding Ctrl during the drag selects Copy, otherwise Move; for example, a plain
                // drag of one file reports Move.
                if (DragDropKeyStates.ControlKey == (e.KeyStates & DragDropKeyStates.ControlKey))
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
        }

        private void MelvolinViewDropped(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is string[] fileNames && 1 == fileNames.Length)
            {
                try
                {
                    TableViewsViewModel tableViewsViewModel = MelvolinModule.Current.TableViewsViewModel;
                    // Without the module's tab view model there is nowhere to put the tab, so the
                    // drop is ignored.
                    if (tableViewsViewModel == null)
                    {
                        return;
                    }

                    var filePath = fileNames[0];
                    // The file name without its folder becomes both the source name and the tab
                    // header.
                    var header = System.IO.Path.GetFileName(filePath);
                    if (header == null)
                    {
                        return;
                    }

                    var userControlViewModel = new MelvolinUserControlViewModel
                    {
                        SourceName = header
                    };
                    var userControl = new MelvolinUserControl(userControlViewModel);
                    var melvolinTabItem = new Model.MelvolinTabItem
                    {
                        Header = header,
                        MelvolinView = userControl
                    };

                    // The tab is added before loading starts, so it already exists while the file
                    // is still being read.
                    tableViewsViewModel.AddTabItem(melvolinTabItem, true);

                    var fileLoaded = false;
                    
                    // Loading runs off the UI thread so a large file does not freeze the panel.
                    // A failed load is logged and reaches the continuation with the flag false.
                    Task.Run(() =>
                    {
                        try
                        {
                            userControlViewModel.LoadFile(filePath, true, false, true);
                            fileLoaded = true;
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex.Message);
                        }
                    })
                    .ContinueWith((task) => {
                        // fileLoaded is set inside the task body, and the continuation runs only
                        // after that body has ended, so the flag shows the outcome; the scheduler
                        // taken from the UI context lets these tab changes run on the UI thread.
                        if (fileLoaded)
                        {
                            tableViewsViewModel.ShowTabItem(melvolinTabItem);
                        }
                        else
                        {
                            // A failed load removes the tab that was added before loading, then
                            // refreshes the view model.
                            tableViewsViewModel.RemoveTabItem(melvolinTabItem);
                            userControlViewModel.Refresh();
                        }
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (Exception exception)
                {
                    _logger.Error(exception.Message);
                }
            }
        }
    }
}
