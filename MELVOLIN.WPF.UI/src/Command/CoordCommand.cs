/*
 * Shows the coordinate-system dialog over the main window and, only when the user accepts it,
 * passes the chosen WKID to the view model as the new spatial reference.
 */
using System.Windows;
using MELVOLIN.UI.View;
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    /// <summary>
    /// Opens the coordinate-system picker; the chosen system becomes the geometry's spatial
    /// reference.
    /// </summary>
    internal class CoordCommand : BaseToolbarCommand
    {
        internal CoordCommand(MelvolinUserControlViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            var view = new CoordSysView(Application.Current.MainWindow);
            // A false or null result means the dialog was closed without a choice, so the spatial
            // reference stays as it was.
            if (true == view.ShowDialog())
            {
                MelvolinUserControlViewModel.SetSpatialReference(view.Wkid);
            }
        }

        public string ButtonLabel => Resources.MelvolinUserControlViewResources.CoordCommandLabel;

        public string ToolTip => Resources.MelvolinUserControlViewResources.CoordCommandToolTip;
    }
}
