/*
 * Imports Unicode clipboard text by writing it to a temporary file and running
 * ImportInfoZoomFileCommand on that path, as the file-open and drop handlers do with real files.
 * Without an active map view it shows an error box; a clipboard without Unicode text is ignored
 * silently. Failures are logged, not shown.
 */
using System;
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Mapping;
using NLog;
using MELVOLIN.Pro.Module.Command;
using MELVOLIN.WPF.UI.ViewModel;
using System.IO;
using System.Text;
using System.Windows;
using MessageBox = ArcGIS.Desktop.Framework.Dialogs.MessageBox;

namespace MELVOLIN.Pro.Module
{
    class ImportDataFromClipboardButton : Button
    {
        private readonly Logger _logger;

        internal ImportDataFromClipboardButton()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        protected override void OnClick()
        {
            if (MapView.Active == null)
            {
                MessageBox.Show(LocalizationResources.NoMapExists, LocalizationResources.MessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (Clipboard.ContainsText(TextDataFormat.UnicodeText))
            {
                try
                {
                    var clipboard = Clipboard.GetText(TextDataFormat.UnicodeText);
                    // The import command takes a file path, so the clipboard text goes into a new
                    // empty temp file, in the Windows-1252 code page that the import reads it in.
                    var tempPath = Path.GetTempFileName();
                    File.AppendAllText(tempPath, clipboard, CodePagesEncodingProvider.Instance.GetEncoding(1252));

                    try
                    {
                        var command = new ImportInfoZoomFileCommand(new MelvolinUserControlViewModel());
                        // Returning here still runs the finally block, so a rejected temp file is
                        // deleted too.
                        if (!command.CanExecute(tempPath)) return;
                        command.Execute(tempPath);
                    }
                    finally
                    {
                        // Runs whether the import succeeds or throws; an import exception reaches
                        // the outer catch only after the file is gone.
                        File.Delete(tempPath);
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged, so the stack trace is lost and the user sees no
                    // dialog.
                    _logger.Error(ex.Message);
                }
            }
        }
    }
}
