using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    /// <summary>
    /// A toggle command that shows or hides the query bar from the state of the toggle button.
    /// </summary>
    internal class QueryToolbarCommand : BaseToolbarCommand
    {
        internal QueryToolbarCommand(MelvolinUserControlViewModel melvolinUserControlViewModel) : base(melvolinUserControlViewModel)
        {
        }

        public override void Execute(object parameter)
        {
            MelvolinUserControlViewModel.ShowQueryBar = GetCheck(parameter);
        }

        public string ButtonLabel => Resources.MelvolinUserControlViewResources.QueryToolbarCommandLabel;

        public string ToolTip => Resources.MelvolinUserControlViewResources.QueryToolbarCommandToolTip;
    }
}
