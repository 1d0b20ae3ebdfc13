using System.Collections.Generic;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.WPF.UI.Model;
using Xunit;

namespace MELVOLIN.Tests.Module;

public class OperationStackTests
{
    private static readonly MapMember Layer = new StandaloneTable("Requests", null);

    /// <summary>
    /// Records an edit of one cache as the table model does (CreateFeatures, DeleteFeatures) and puts
    /// it on the stack as one composite operation.
    /// </summary>
    private static void Edit(MelvolinOperationStack stack, RecordCacheChanges changes, long[] created, long[] deleted)
    {
        var cache = changes.RecordCache;
        var composite = new MelvolinCompositeDataOperation();
        foreach (var objectId in created)
        {
            cache.Add(objectId, cache.GenerateId());
            changes.CreatedObjectIds.Push(objectId);
        }

        foreach (var objectId in deleted)
        {
            changes.DeletedObjectIds.Push(new KeyValuePair<long, long>(objectId, cache.GetId(objectId)));
            cache.Remove(objectId);
        }

        var changed = new List<RecordCacheChanges> { changes };
        composite.Add(new MelvolinCreateRecordOperation(new Dictionary<MapMember, List<long>> { { Layer, new List<long>(created) } }, changed));
        composite.Add(new MelvolinModifyRecordOperation(new Dictionary<MapMember, List<long>> { { Layer, new List<long> { 1 } } }));
        composite.Add(new MelvolinDeleteRecordOperation(new Dictionary<MapMember, List<long>> { { Layer, new List<long>(deleted) } }, changed));
        stack.Add(composite);
    }

    private static SimpleRecordCache NewCache()
    {
        var cache = new SimpleRecordCache(3);
        cache.Add(1, 1);
        cache.Add(2, 2);
        cache.Add(3, 3);
        cache.StartUpdate();
        return cache;
    }

    [Fact]
    public void UndoRollsBackTheRecordCacheNewestEditFirst()
    {
        var cache = NewCache();
        var changes = new RecordCacheChanges(cache);
        var stack = new MelvolinOperationStack();
        Edit(stack, changes, new long[] { 10, 11 }, new long[] { 2 });
        Edit(stack, changes, new long[] { 12 }, new long[] { 10, 3 });

        stack.GetLast().UndoCache();
        Assert.True(cache.ContainsObjectId(10) && cache.ContainsObjectId(3) && !cache.ContainsObjectId(12));
        Assert.Equal((4L, 3L), (cache.GetId(10), cache.GetId(3)));
        Assert.False(cache.ContainsObjectId(2));

        stack.GetLast().UndoCache();
        Assert.False(cache.ContainsObjectId(10) || cache.ContainsObjectId(11));
        Assert.Equal(2, cache.GetId(2));
        Assert.Empty(changes.CreatedObjectIds);
        Assert.Empty(changes.DeletedObjectIds);
        Assert.Null(stack.GetLast());
    }

    [Fact]
    public void SaveAndDiscardLeaveNothingToUndo()
    {
        var changes = new RecordCacheChanges(NewCache());
        var stack = new MelvolinOperationStack();
        Edit(stack, changes, new long[] { 10 }, new long[0]);
        stack.Save();
        Assert.Null(stack.GetLast());

        Edit(stack, changes, new long[] { 11 }, new long[] { 1 });
        stack.Discard();
        Assert.Null(stack.GetLast());
    }
}
