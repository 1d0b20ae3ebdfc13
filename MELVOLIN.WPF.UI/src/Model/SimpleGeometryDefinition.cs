/*
 * Settable pair of a spatial reference and a geometry type.
 */
using MELVOLIN.Contracts;

namespace MELVOLIN.WPF.UI.Model;

internal class SimpleGeometryDefinition : IGeometryDefinition
{
    public ISpatialReference SpatialReference { get; set; }

    public GeometryType GeometryType { get; set; }
}
