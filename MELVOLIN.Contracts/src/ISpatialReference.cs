namespace MELVOLIN.Contracts;

/// <summary>
/// A spatial reference, identified by its well-known id.
/// </summary>
public interface ISpatialReference
{
    int Wkid { get; }
}
