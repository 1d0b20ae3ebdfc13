using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    /// <summary>
    /// A toggle command that shows or hides the navigation bar from the state of the toggle button.
    /// </summary>
    internal class NavigationToolbarCommand : BaseToolbarCommand
    {
        internal NavigationToolbarCommand(MelvolinUserControlViewModel melvolinUserControlViewModel) : base(melvolinUserControlViewModel)
        {
        }

        public override void Execute(object parameter)
        {
            MelvolinUserControlViewModel.ShowNavigationBar = GetCheck(parameter);
        }

        public string ButtonLabel => Resources.MelvolinUserControlViewResources.NavigationToolbarCommandLabel;

        public string ToolTip => Resources.MelvolinUserControlViewResources.NavigationToolbarCommandToolTip;
    }
}
