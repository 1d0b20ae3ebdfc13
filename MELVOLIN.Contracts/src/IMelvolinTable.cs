using System.Collections.Generic;

namespace MELVOLIN.Contracts;

/// <summary>
/// A table view that can be exported: its source name, fields and geometry.
/// </summary>
public interface IMelvolinTable
{
    string SourceName { get; }

    IList<IFieldDefinition> Fields { get; }

    IGeometryDefinition GeometryDefinition { get; }
}
