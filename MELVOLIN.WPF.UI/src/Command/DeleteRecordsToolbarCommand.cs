/*
 * Deletes the qualified records through the view model and refreshes the view afterwards. The
 * command is disabled while the table is connected to a dataset.
 */
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    /// <summary>
    /// Deletes the qualified records; not while the table is connected to a dataset.
    /// </summary>
    internal class DeleteRecordsToolbarCommand : BaseToolbarCommand
    {
        internal DeleteRecordsToolbarCommand(MelvolinUserControlViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            MelvolinUserControlViewModel.DeleteQualifiedRecords();
            // Refresh comes after the delete so the view shows only the remaining records.
            MelvolinUserControlViewModel.Refresh();
        }

        public override bool CanExecute(object parameter)
        {
            // The command runs only when IsConnected is false and the base class's own conditions
            // also hold.
            return MelvolinUserControlViewModel.IsConnected == false && base.CanExecute(parameter);
        }

        public string ButtonLabel => Resources.MelvolinUserControlViewResources.DeleteRecordsToolbarCommandLabel;

        public string ToolTip => Resources.MelvolinUserControlViewResources.DeleteRecordsToolbarCommandToolTip;
    }
}
