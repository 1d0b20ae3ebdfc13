using ArcGIS.Desktop.Framework;
using ArcGIS.Desktop.Framework.Contracts;

namespace MELVOLIN.Pro.Module.View
{
    /// <summary>
    /// A Dockpane Module button.
    /// Toggles the table view dockpane.
    /// </summary>
    internal class TableViewDockpaneShowButton : Button
    {
        protected override void OnClick()
        {
            // Shows or hides the table view dock pane through the view model's static toggle.
            ViewModel.TableViewDockpaneViewModel.Toggle();
        }
    }
}
