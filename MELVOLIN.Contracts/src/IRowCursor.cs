using System;

namespace MELVOLIN.Contracts;

/// <summary>
/// A forward-only cursor over the rows of a table source.
/// </summary>
public interface IRowCursor : IDisposable
{
    bool MoveNext();

    int FindField(string fieldName);

    IRow Current { get; }
}
