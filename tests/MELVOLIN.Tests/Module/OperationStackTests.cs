/*
 * Tests the module's undo stack of record operations against a SimpleRecordCache that starts with
 * three records, and two nearby behaviours: a map selection made during a transaction, and a
 * search for an empty list of ids. Execute acts like one edit event. It changes the cache, pushes
 * the object ids onto the shared RecordCacheChanges, and adds a composite of create and delete
 * operations to the stack. Undo first rolls back the cache work of the newest stack entry, then
 * replays the host's undo as a new edit. So the tests call Execute and Undo in the order the host
 * raises its events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ArcGIS.Core.Data;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.WPF.UI.Model;
using Xunit;

namespace MELVOLIN.Tests.Module;

public class OperationStackTests
{
    /// <summary>
    /// One standalone table with no table behind it stands as the layer key in every id dictionary
    /// the operations get.
    /// </summary>
    private static readonly MapMember Layer = new StandaloneTable("Requests", null);

    /// <summary>
    /// An edit event as MelvolinModule.ExecuteOperations applies it to one cache, with the cache
    /// work of the table model's CreateFeatures and DeleteFeatures.
    /// </summary>
    private static void Execute(MelvolinOperationStack stack, RecordCacheChanges changes, long[] created, long[] deleted)
    {
        var cache = changes.RecordCache;
        // Both operations of one edit share this list, which holds only the session's changes.
        var changed = new List<RecordCacheChanges> { changes };
        var composite = new MelvolinCompositeDataOperation();
        if (0 < created.Length)
        {
            foreach (var objectId in created)
            {
                // Only an object id that is new to the cache gets a fresh id from GenerateId. This
                // is how a redo of a create brings a removed record back.
                if (!cache.ContainsObjectId(objectId))
                {
                    cache.Add(objectId, cache.GenerateId());
                }

                changes.CreatedObjectIds.Push(objectId);
            }

            composite.Add(new MelvolinCreateRecordOperation(new Dictionary<MapMember, List<long>> { { Layer, new List<long>(created) } }, changed));
        }

        if (0 < deleted.Length)
        {
            foreach (var objectId in deleted)
            {
                // The id is read before Remove, because afterwards the cache can no longer give
                // it. The pushed pair lets an undo restore the object id with its old id.
                var id = cache.GetId(objectId);
                cache.Remove(objectId);
                changes.DeletedObjectIds.Push(new KeyValuePair<long, long>(objectId, id));
            }

            composite.Add(new MelvolinDeleteRecordOperation(new Dictionary<MapMember, List<long>> { { Layer, new List<long>(deleted) } }, changed));
        }

        stack.Add(composite);
    }

    /// <summary>
    /// The module's undo: the newest edit rolls back the cache, then the host's undo is replayed.
    /// </summary>
    private static void Undo(MelvolinOperationStack stack, RecordCacheChanges changes, long[] created, long[] deleted)
    {
        // GetLast is null on an empty stack; then only the replay runs.
        stack.GetLast()?.UndoCache();
        Execute(stack, changes, created, deleted);
    }

    private static RecordCacheChanges NewSession()
    {
        var cache = new SimpleRecordCache(3);
        // Object ids 1, 2 and 3 map to ids 1, 2 and 3, so an id restored by an undo can be checked
        // against its object id.
        cache.Add(1, 1);
        cache.Add(2, 2);
        cache.Add(3, 3);
        cache.StartUpdate();
        return new RecordCacheChanges(cache);
    }

    [Fact]
    public void UndoOfACreateDeletesItsRecordAndRedoBringsItBack()
    {
        var changes = NewSession();
        var cache = changes.RecordCache;
        var stack = new MelvolinOperationStack();
        Execute(stack, changes, new long[0], new long[] { 2 });
        Execute(stack, changes, new long[] { 10 }, new long[0]);

        // Undoing the create of 10 arrives from the host as a delete of 10.
        Undo(stack, changes, new long[0], new long[] { 10 });
        Assert.False(cache.ContainsObjectId(10));
        // Undoing the delete arrives as a create of 2, and 2 gets its old id back, 2.
        Undo(stack, changes, new long[] { 2 }, new long[0]);
        Assert.Equal(2, cache.GetId(2));

        // Redo replays the same two edits: 2 is deleted again and 10 is created again.
        Execute(stack, changes, new long[0], new long[] { 2 });
        Execute(stack, changes, new long[] { 10 }, new long[0]);
        Assert.True(cache.ContainsObjectId(10) && !cache.ContainsObjectId(2));
    }

    [Fact]
    public void UndosReachOlderEditsAndRedosRepeatThem()
    {
        var changes = NewSession();
        var cache = changes.RecordCache;
        var stack = new MelvolinOperationStack();
        Execute(stack, changes, new long[0], new long[] { 1 });
        Execute(stack, changes, new long[0], new long[] { 3 });

        Undo(stack, changes, new long[] { 3 }, new long[0]);
        Undo(stack, changes, new long[] { 1 }, new long[0]);
        // Two undos reach back past the newest edit, and both records return with their first ids,
        // 1 and 3.
        Assert.Equal((1L, 3L), (cache.GetId(1), cache.GetId(3)));

        Execute(stack, changes, new long[0], new long[] { 1 });
        Execute(stack, changes, new long[0], new long[] { 3 });
        Assert.False(cache.ContainsObjectId(1) || cache.ContainsObjectId(3));
    }

    [Fact]
    public void SaveAndDiscardLeaveNothingToUndo()
    {
        // Each run uses a new stack and session, with one edit that both creates and deletes. Save
        // and Discard each leave nothing for GetLast to return.
        foreach (var end in new System.Action<MelvolinOperationStack>[] { s => s.Save(), s => s.Discard() })
        {
            var stack = new MelvolinOperationStack();
            Execute(stack, NewSession(), new long[] { 10 }, new long[] { 1 });
            end(stack);
            Assert.Null(stack.GetLast());
        }
    }

    [Fact]
    public void AMapSelectionHeldBackByATransactionDoesNotGoBackToTheMap()
    {
        // A tab with one ID column and two records, IDs 1 and 2. Record 2 is qualified before the
        // handler is attached, so that call is not counted.
        var tab = TableView.ToolbarTests.CreateTab(new[] { "ID" }, new[] { "####" }, new object[] { 1L }, new object[] { 2L });
        tab.QualifyRecords(new long[] { 2 });
        var raised = 0;
        tab.QualifiedRecordsChanged += (_, _) => raised++;

        tab.StartTransaction();
        // Qualifying 1 and 2 inside the transaction raises no QualifiedRecordsChanged, not even
        // after EndTransaction, yet both records end up qualified.
        tab.QualifyRecords(new long[] { 1, 2 });
        tab.EndTransaction();

        Assert.Equal((0, 2), (raised, tab.QualifiedRecordCount));
    }

    /// <summary>
    /// Each call appends its kind and name to the shared log, so the assertion can check the order
    /// of the calls.
    /// </summary>
    private sealed class Logged(List<string> log, string name) : IMelvolinRecordOperation
    {
        public void Redo() => log.Add("redo " + name);

        public void Undo() => log.Add("undo " + name);

        public void UndoCache() => log.Add("cache " + name);
    }

    [Fact]
    public void ACompositeRedoesInItsOrderAndUndoesBackwards()
    {
        var log = new List<string>();
        var composite = new MelvolinCompositeDataOperation();
        composite.Add(new Logged(log, "create"));
        composite.Add(new Logged(log, "modify"));

        composite.Undo();
        composite.Redo();

        // Undo runs the parts in reverse order of Add, and Redo runs them in the order they were
        // added.
        Assert.Equal(new[] { "undo modify", "undo create", "redo create", "redo modify" }, log);
    }

    [Fact]
    public void SearchingNoObjectIdsFindsNoRows()
    {
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.gdb");
        try
        {
            // A new file geodatabase with one table, holding only an ObjectID field and one row.
            // With a row present, an empty result comes from the empty id list, not from an empty
            // table.
            var geodatabase = SchemaBuilder.CreateGeodatabase(new FileGeodatabaseConnectionPath(new Uri(path)));
            var builder = new SchemaBuilder(geodatabase);
            builder.Create(new TableDescription("Requests", new[] { ArcGIS.Core.Data.DDL.FieldDescription.CreateObjectIDField() }));
            builder.Build();
            var table = geodatabase.OpenDataset<Table>("Requests");
            table.CreateRow(table.CreateRowBuffer());

            // An empty list of object ids selects no rows at all; it does not mean all rows.
            using var cursor = ArcGisMapMemberWrapper.Create(new StandaloneTable("Requests", table)).Search(new List<long>());

            Assert.False(cursor.MoveNext());
        }
        finally
        {
            Directory.Delete(path, true);
        }
    }
}
