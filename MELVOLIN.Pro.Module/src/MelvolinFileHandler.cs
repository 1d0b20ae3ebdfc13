/*
 * Lets files be dropped onto a map view and runs ImportInfoZoomFileCommand on each dropped path
 * that exists. OnDragOver offers a copy effect for any file-drop data. OnDrop ignores targets
 * other than a MapView and handles each item on its own, so a failing file is logged and the rest
 * still import.
 */
using System;
using System.IO;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.DragDrop;
using ArcGIS.Desktop.Mapping;
using NLog;
using MELVOLIN.Pro.Module.Command;
using MELVOLIN.WPF.UI.ViewModel;
using System.Windows;

namespace MELVOLIN.Pro.Module
{
    /// <summary>
    /// Drop MELVOLIN file into map
    /// </summary>
    public class MelvolinFileHandler : DropHandlerBase
    {
        private readonly Logger _logger;

        public MelvolinFileHandler()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        public override void OnDragOver(DropInfo dropInfo)
        {
            if (dropInfo.DragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
            {
                dropInfo.Effects = DragDropEffects.Copy;
            }
        }

        public override void OnDrop(DropInfo dropInfo)
        {
            // For any other target the drop is left unhandled.
            if (!(dropInfo.TargetModel is MapView mapView))
            {
                return;
            }

            foreach (var dropDataItem in dropInfo.Items)
            {
                // Each item's Data is treated as a path via ToString; entries that are not
                // existing files are skipped.
                var fileName = dropDataItem.Data.ToString();

                if (File.Exists(fileName))
                {
                    try
                    {
                        var command = new ImportInfoZoomFileCommand(new MelvolinUserControlViewModel());
                        if (command.CanExecute(fileName))
                        {
                            command.Execute(fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                }
            }

            // Set once every item has been tried, even if none was imported.
            dropInfo.Handled = true;

        }
    }
}
