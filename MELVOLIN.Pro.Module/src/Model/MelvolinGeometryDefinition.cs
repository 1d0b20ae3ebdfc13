using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// The geometry type of a table with its spatial reference.
    /// </summary>
    internal class MelvolinGeometryDefinition : IGeometryDefinition
    {
        public GeometryType GeometryType { get; set; }

        public ISpatialReference SpatialReference { get; set; }
    }
}
