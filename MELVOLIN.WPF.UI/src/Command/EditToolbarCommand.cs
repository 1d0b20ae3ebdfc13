using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    /// <summary>
    /// A toggle command that makes the table editable or read-only from the state of the toggle button.
    /// </summary>
    internal class EditToolbarCommand : BaseToolbarCommand
    {
        internal EditToolbarCommand(MelvolinUserControlViewModel melvolinUserControlViewModel) : base(melvolinUserControlViewModel)
        {
        }

        public override void Execute(object parameter)
        {
            MelvolinUserControlViewModel.IsEditable = GetCheck(parameter);
        }

        public string ButtonLabel => Resources.MelvolinUserControlViewResources.EditToolbarCommandLabel;

        public string ToolTip => Resources.MelvolinUserControlViewResources.EditToolbarCommandToolTip;
    }
}
