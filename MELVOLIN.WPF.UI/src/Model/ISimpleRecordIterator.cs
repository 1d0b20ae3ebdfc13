namespace MELVOLIN.WPF.UI.Model;

/// <summary>
/// A forward-only walk over records; MoveNext is false past the last one, Close releases the source.
/// </summary>
internal interface ISimpleRecordIterator
{
    bool MoveNext();

    void Close();
}
