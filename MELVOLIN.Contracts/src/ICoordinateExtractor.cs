using System.Collections.Generic;

namespace MELVOLIN.Contracts;

/// <summary>
/// Reads the coordinates of a point from a record's values.
/// </summary>
public interface ICoordinateExtractor
{
    double? GetX(IDictionary<string, object> record);

    double? GetY(IDictionary<string, object> record);
}
