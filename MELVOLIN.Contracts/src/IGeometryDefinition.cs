namespace MELVOLIN.Contracts;

/// <summary>
/// The geometry type of a table with its spatial reference.
/// </summary>
public interface IGeometryDefinition
{
    ISpatialReference SpatialReference { get; }

    GeometryType GeometryType { get; }
}
