/*
 * Lets the user pick one file in a Windows Forms open dialog and imports it through
 * ImportInfoZoomFileCommand, but only while a map view is active. The dialog is owned by the
 * ArcGIS Pro main window through a NativeWindow wrapping its handle, and the finally block
 * releases that handle whatever the dialog or import does.
 */
using System;
using ArcGIS.Desktop.Framework.Dialogs;
using ArcGIS.Desktop.Mapping;
using NLog;
using MELVOLIN.Pro.Module.Command;
using MELVOLIN.Pro.Module.Resources;
using MELVOLIN.WPF.UI.ViewModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using MessageBox = ArcGIS.Desktop.Framework.Dialogs.MessageBox;

namespace MELVOLIN.Pro.Module
{
    class OpenMelvolinTableButton : ArcGIS.Desktop.Framework.Contracts.Button
    {
        private readonly Logger _logger;

        internal OpenMelvolinTableButton()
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

            // https://community.esri.com/t5/arcgis-pro-sdk-questions/missing-icomwindow-now-what-to-do/td-p/1136674
            var openFileDialog = new OpenFileDialog
            {
                Title = OpenFileDialogResources.Title,
                Filter = OpenFileDialogResources.FileFilter,
                Multiselect = false
            };

            // WindowInteropHelper gives the WPF main window's Win32 handle; the NativeWindow turns
            // it into the IWin32Window that ShowDialog accepts as owner.
            IntPtr mainWindowHandle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
            NativeWindow nativeWindow = new NativeWindow();
            nativeWindow.AssignHandle(mainWindowHandle);

            try
            {
                var result = openFileDialog.ShowDialog(nativeWindow);

                if (result == DialogResult.OK)
                {
                    var fileName = openFileDialog.FileName;
                    var command = new ImportInfoZoomFileCommand(new MelvolinUserControlViewModel());
                    // A rejected file ends the click silently, and the finally block still
                    // releases the handle.
                    if (!command.CanExecute(fileName)) return;

                    try
                    {
                        command.Execute(fileName);
                    }
                    catch (Exception ex)
                    {
                        // Import errors are logged by message only; errors from the dialog itself
                        // are not caught here.
                        _logger.Error(ex.Message);
                    }
                }
            }
            finally
            {
                // Detaches the wrapper without destroying the main window.
                nativeWindow.ReleaseHandle();
            }
        }
    }
}
