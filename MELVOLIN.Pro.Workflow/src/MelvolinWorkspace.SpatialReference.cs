using ArcGIS.Core.Geometry;

namespace MELVOLIN.Pro.Workflow
{
    public partial class MelvolinWorkspace
    {
        /// <summary>
        /// The spatial reference of a new feature class, from its WKID.
        /// </summary>
        private static SpatialReference CreateSpatialReference(int wkid)
        {
            return SpatialReferenceBuilder.CreateSpatialReference(wkid);
        }
    }
}
