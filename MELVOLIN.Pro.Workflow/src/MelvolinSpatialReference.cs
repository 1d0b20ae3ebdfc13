using ArcGIS.Core.Geometry;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// Only the WKID is carried; it is what the native workspace uses to look up a spatial
    /// reference.
    /// </summary>
    public class MelvolinSpatialReference : ISpatialReference
    {
        /// <summary>
        /// The Well-Known ID (WKID), or spatial reference ID (SRID), or authority code.
        /// </summary>
        public int Wkid { get; set; }
    }
}
