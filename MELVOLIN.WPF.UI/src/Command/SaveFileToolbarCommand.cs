/*
 * Asks for a target path in a save dialog that suggests the table's source name as the file name,
 * then has the view model write the table there. A cancelled dialog stops before anything is
 * written, and an exception from the save is shown in a message box over the main window instead
 * of being propagated.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using MELVOLIN.WPF.UI.Resources;
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    /// <summary>
    /// Saves the table to a delimited text file that opens again as the same table.
    /// </summary>
    internal class SaveFileToolbarCommand : BaseToolbarCommand
    {
        internal SaveFileToolbarCommand(MelvolinUserControlViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = DialogResources.SaveFileTitle,
                Filter = DialogResources.OpenFileFilter,
                FileName = MelvolinUserControlViewModel.SourceName
            };
            // Any result but true, including null when the dialog closes without a choice, counts
            // as cancel.
            if (true != saveFileDialog.ShowDialog(Application.Current.MainWindow))
            {
                return;
            }

            try
            {
                // The path is the one the user confirmed in the dialog; the writing itself is left
                // to the view model.
                MelvolinUserControlViewModel.SaveFile(saveFileDialog.FileName);
            }
            catch (Exception ex)
            {
                ArcGIS.Desktop.Framework.Dialogs.MessageBox.Show(Application.Current.MainWindow, ex.Message, DialogResources.DialogCaption);
            }
        }

        public string ButtonLabel => MelvolinUserControlViewResources.SaveFileToolbarCommandLabel;

        public string ToolTip => MelvolinUserControlViewResources.SaveFileToolbarCommandToolTip;
    }
}
