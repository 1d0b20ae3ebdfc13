/*
 * On click, passes the first feature layer among the layers selected in the active map view to
 * MelvolinTableModel.GetInstance().Add. With no active view or no selected feature layer, nothing
 * happens.
 */
using ArcGIS.Desktop.Framework.Contracts;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.Pro.Module.Model;

namespace MELVOLIN.Pro.Module
{
    internal class CreateMelvolinTableFromFeatureTableButton : Button
    {
        protected override void OnClick()
        {
            var mapView = MapView.Active;
            var featureLayer = GetSelectedFeatureLayer(mapView);

            if (featureLayer == null)
            {
                return;
            }

            MelvolinTableModel.GetInstance().Add(featureLayer);
        }

        /// <summary>
        /// Selected layers of other kinds are skipped, so the first FeatureLayer in
        /// GetSelectedLayers order wins; a null view gives null.
        /// </summary>
        private FeatureLayer? GetSelectedFeatureLayer(MapView? mapView)
        {
            if (mapView != null)
            {
                foreach (Layer layer in mapView.GetSelectedLayers())
                {
                    var featureLayer = layer as FeatureLayer;

                    if (featureLayer != null)
                    {
                        return featureLayer;
                    }
                }
            }

            return null;
        }
    }
}
