/*
 * Lets the user pick one or more files in a WinForms open-file dialog owned by the main WPF
 * window, then passes the chosen paths to the view model's AppendFiles. An error thrown while
 * appending is shown in a message box instead of escaping the command. The command is enabled only
 * while the view model is not connected.
 */
using System;
using System.Windows.Interop;
using System.Windows.Forms;
using MELVOLIN.WPF.UI.ViewModel;
using MELVOLIN.WPF.UI.Resources;

namespace MELVOLIN.WPF.UI.Command
{
    internal class AppendFileToolbarCommand : BaseToolbarCommand
    {
        internal AppendFileToolbarCommand(MelvolinUserControlViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = DialogResources.OpenFileTitle;
            openFileDialog.Filter = DialogResources.OpenFileFilter;
            openFileDialog.Multiselect = true;

            // The WinForms dialog needs an IWin32Window owner, so the main window's HWND is
            // wrapped in a NativeWindow to keep the dialog modal to ArcGIS.
            IntPtr handle = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
            var wrapper = new System.Windows.Forms.NativeWindow();
            wrapper.AssignHandle(handle);

            try
            {
                // Cancelling the dialog skips the append entirely.
                if (DialogResult.OK == openFileDialog.ShowDialog(wrapper))
                {
                    try
                    {
                        MelvolinUserControlViewModel.AppendFiles(openFileDialog.FileNames);
                    }
                    catch (Exception ex)
                    {
                        ArcGIS.Desktop.Framework.Dialogs.MessageBox.Show(System.Windows.Application.Current.MainWindow, ex.Message, DialogResources.DialogCaption);
                    }
                }
            }
            finally
            {
                // Done in finally so the wrapper gives up the main window's handle even when
                // ShowDialog or the message box throws.
                wrapper.ReleaseHandle();
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Both conditions must hold: not connected, and the base check, which returns true
            // unless overridden.
            return MelvolinUserControlViewModel.IsConnected == false && base.CanExecute(parameter);
        }

        public string ButtonLabel => Resources.MelvolinUserControlViewResources.AppendFileToolbarCommandLabel;

        public string ToolTip => Resources.MelvolinUserControlViewResources.AppendFileToolbarCommandTooltip;
    }
}
