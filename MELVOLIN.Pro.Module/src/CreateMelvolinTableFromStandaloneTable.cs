/*
 * On click, passes the first standalone table selected in the active map view to
 * MelvolinTableModel.GetInstance().Add, and does nothing without an active view or a selected
 * table.
 */
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.Pro.Module.Model;

namespace MELVOLIN.Pro.Module
{
    internal class CreateMelvolinTableFromStandaloneTable : Button
    {
        protected override void OnClick()
        {
            var mapView = MapView.Active;
            var standaloneTable = GetSelectedStandaloneTable(mapView);

            // Nothing is added to the model without a selected standalone table.
            if (standaloneTable == null)
            {
                return;
            }

            MelvolinTableModel.GetInstance().Add(standaloneTable);
        }

        private StandaloneTable? GetSelectedStandaloneTable(MapView? mapView)
        {
            if (mapView != null)
            {
                // The loop returns on its first pass, so only the first selected table is used; an
                // empty selection falls through to null.
                foreach (var standaloneTable in mapView.GetSelectedStandaloneTables())
                {
                    return standaloneTable;
                }
            }

            return null;
        }
    }
}
