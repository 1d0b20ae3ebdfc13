using System.Collections.Generic;

namespace MELVOLIN.Contracts;

/// <summary>
/// A source of rows in a fixed schema.
/// </summary>
public interface ITableSource
{
    string Name { get; }

    IList<IFieldDefinition> FieldDefinitions { get; }

    IRowCursor Rows { get; }
}
