namespace MELVOLIN.WPF.UI.Model;

/// <summary>
/// Maps the object ids of a connected dataset to the ids the table's records hold; an update can be
/// saved or discarded.
/// </summary>
public interface IRecordCache
{
    long GenerateId();

    void ResetId(long id);

    bool ContainsObjectId(long objectId);

    void Add(long objectId, long id);

    void Remove(long objectId);

    long GetId(long objectId);

    void StartUpdate();

    bool IsUpdating { get; }

    void EndUpdate(bool save);
}
