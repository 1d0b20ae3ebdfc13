/*
 * Two-way map between object ids and generated ids, plus the highest id seen, with a simple
 * transaction. StartUpdate saves a copy of the state; EndUpdate(false) restores that copy, and
 * EndUpdate(true) keeps the changes.
 */
using System.Collections.Generic;

namespace MELVOLIN.WPF.UI.Model;

internal class SimpleRecordCache : IRecordCache
{
    private IDictionary<long, long> _objectIds;
    private IDictionary<long, long> _ids;
    private long _maxId;
    private IRecordCache _backup;
    private bool _monitorChanges;


    internal SimpleRecordCache(int capacity)
    {
        _objectIds = new Dictionary<long, long>(capacity);
        _ids = new Dictionary<long, long>(capacity);
    }

    public long GenerateId()
    {
        // Pre-increment, so an empty cache generates 1 first.
        return ++_maxId;
    }

    public void ResetId(long id)
    {
        _maxId = id;
    }

    public bool ContainsObjectId(long objectId)
    {
        return _objectIds.ContainsKey(objectId);
    }

    /// <summary>
    /// Both Add calls throw ArgumentException for a duplicate object id or id.
    /// </summary>
    public void Add(long objectId, long id)
    {
        _objectIds.Add(objectId, id);
        _ids.Add(id, objectId);

        // Raising the maximum keeps generated ids above the added ones. Example: Add(7, 10) and
        // then GenerateId returns 11.
        if (_maxId < id)
        {
            _maxId = id;
        }
    }

    public void Remove(long objectId)
    {
        // An unknown object id throws KeyNotFoundException before anything is removed.
        var id = _objectIds[objectId];
        _objectIds.Remove(objectId);
        _ids.Remove(id);
    }

    public long GetId(long objectId)
    {
        return _objectIds[objectId];
    }

    internal long GetObjectId(long id)
    {
        return _ids[id];
    }

    public void StartUpdate()
    {
        _backup = Clone();
        _monitorChanges = true;
    }

    public bool IsUpdating => _monitorChanges;

    public void EndUpdate(bool save)
    {
        // _backup is not cleared here, so it stays the snapshot from the latest StartUpdate;
        // without any StartUpdate, false leaves the state unchanged.
        if (false == save && null != _backup)
        {
            LoadBackup(_backup);
        }

        _monitorChanges = false;
    }

    private IRecordCache Clone()
    {
        // The dictionaries are copied so later edits to this cache do not reach the snapshot.
        return new SimpleRecordCache(_objectIds.Count)
        {
            _objectIds = new Dictionary<long, long>(_objectIds),
            _ids = new Dictionary<long, long>(_ids),
            _maxId = _maxId,
        };
    }

    private void LoadBackup(IRecordCache backup)
    {
        if (backup is not SimpleRecordCache backupCache)
        {
            return;
        }

        // The backup is copied again rather than adopted, so the snapshot stays intact if it is
        // restored again.
        _objectIds = new Dictionary<long, long>(backupCache._objectIds);
        _ids = new Dictionary<long, long>(backupCache._ids);
        _maxId = backupCache._maxId;
    }
}
