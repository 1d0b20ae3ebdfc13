/*
 * Toolbar toggle that shows or hides the analysis bar by copying the checked state of the
 * ToggleButton passed as the command parameter into the view model.
 */
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    internal class AnalysisToolbarCommand : BaseToolbarCommand
    {
        internal AnalysisToolbarCommand(MelvolinUserControlViewModel melvolinUserControlViewModel) : base(melvolinUserControlViewModel)
        {
        }


        public override void Execute(object parameter)
        {
            // GetCheck yields false for a null parameter, a non-ToggleButton or an unchecked or
            // indeterminate button, so any of these hides the bar.
            MelvolinUserControlViewModel.ShowAnalysisBar = GetCheck(parameter);
        }

        public string ButtonLabel => Resources.MelvolinUserControlViewResources.AnalysisToolbarCommandLabel;

        public string ToolTip => Resources.MelvolinUserControlViewResources.AnalysisToolbarCommandToolTip;
    }
}
