/*
 * Asks the view model to make point geometry from the table's X and Y attributes and, when it
 * reports failure, tells the user in a message box that no coordinate attributes were found.
 */
using MELVOLIN.WPF.UI.Resources;
using MELVOLIN.WPF.UI.ViewModel;

namespace MELVOLIN.WPF.UI.Command
{
    /// <summary>
    /// Makes the table's X and Y attributes its point geometry, or says that it has none.
    /// </summary>
    internal class DefineGeometryColumnToolbarCommand : BaseToolbarCommand
    {
        internal DefineGeometryColumnToolbarCommand(MelvolinUserControlViewModel viewModel) : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            // DefineGeometryColumns returns false when it could not set up the columns; on true
            // nothing is shown.
            if (!MelvolinUserControlViewModel.DefineGeometryColumns())
            {
                ArcGIS.Desktop.Framework.Dialogs.MessageBox.Show(MelvolinUserControlViewResources.NoCoordinateAttributesMessage,
                    DialogResources.DialogCaption);
            }
        }

        public string ButtonLabel => MelvolinUserControlViewResources.DefineGeometryColumnToolbarCommandLabel;

        public string ToolTip => MelvolinUserControlViewResources.DefineGeometryColumnToolbarCommandToolTip;
    }
}
