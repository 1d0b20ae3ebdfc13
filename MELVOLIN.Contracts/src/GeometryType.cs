namespace MELVOLIN.Contracts;

/// <summary>
/// The geometry type of a table.
/// </summary>
public enum GeometryType
{
    Unknown = 0,
    None,
    Point,
    Polyline,
    Polygon
}
