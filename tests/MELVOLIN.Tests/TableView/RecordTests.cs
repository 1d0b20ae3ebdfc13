/*
 * Tests the record helpers of the WPF model. SimpleRecordCache maps object ids to ids, and between
 * StartUpdate and EndUpdate its changes are either kept or rolled back. RecycledRecord iterates a
 * two-dimensional object array, and SimpleRecord iterates table records. Both read values through
 * a field map and return NaN coordinates when a coordinate value or field setting is missing.
 */
using System;
using System.Collections.Generic;
using AxTable;
using MELVOLIN.WPF.UI.Model;
using Xunit;

namespace MELVOLIN.Tests.TableView;

public class RecordTests
{
    [Fact]
    public void RecordCacheKeepsSavedChangesAndRestoresDiscardedOnes()
    {
        var cache = new SimpleRecordCache(4);
        cache.Add(10, 10);
        cache.Add(20, 20);

        cache.StartUpdate();
        Assert.True(cache.IsUpdating);
        // The new id is one more than the highest id in use, which is 20.
        var id = cache.GenerateId();
        Assert.Equal(21, id);
        cache.Add(30, id);
        cache.Remove(10);
        // Passing false rolls back the transaction, so removed object 10 is back and added object
        // 30 is gone.
        cache.EndUpdate(false);

        Assert.False(cache.IsUpdating);
        Assert.True(cache.ContainsObjectId(10));
        Assert.False(cache.ContainsObjectId(30));
        // Add takes the object id first and the id second, and GetId maps the object id back.
        Assert.Equal(10, cache.GetId(10));

        cache.StartUpdate();
        cache.Add(30, cache.GenerateId());
        cache.Remove(20);
        // Passing true commits, so object 30 keeps id 21 and object 20 stays removed.
        cache.EndUpdate(true);

        Assert.Equal(21, cache.GetId(30));
        Assert.Equal(30, cache.GetObjectId(21));
        Assert.False(cache.ContainsObjectId(20));
        // Id 21 is now taken, so the next id generated is 22.
        Assert.Equal(22, cache.GenerateId());
    }

    [Fact]
    public void ArrayIteratorReadsValuesByFieldNameAndPoints()
    {
        // Each array row is one record, and the columns are reached through FieldMap indexes.
        Array rows = new object[,] { { 1L, 7.5, 50.25 }, { 2L, null, null } };
        var iterator = new RecycledRecord(ref rows)
        {
            FieldMap = new Dictionary<string, int> { { "ID", 0 }, { "LON", 1 }, { "LAT", 2 } },
            XFieldName = "LON",
            YFieldName = "LAT"
        };

        // Before the first MoveNext there is no current row, so reading a value throws.
        Assert.Throws<InvalidOperationException>(() => iterator.GetValue("ID"));
        Assert.True(iterator.MoveNext());
        Assert.Equal(1L, iterator.GetValue("ID"));
        iterator.GetPoint(out var x, out var y);
        Assert.Equal((7.5, 50.25), (x, y));

        Assert.True(iterator.MoveNext());
        iterator.GetPoint(out x, out y);
        // Null coordinate cells give NaN for both X and Y.
        Assert.True(double.IsNaN(x) && double.IsNaN(y));
        Assert.False(iterator.MoveNext());

        Array first = new object[,] { { 1L, 7.5, 50.25 } };
        // Without a YFieldName both coordinates are NaN, even though the X value exists.
        var withoutCoordinates = new RecycledRecord(ref first) { FieldMap = iterator.FieldMap, XFieldName = "LON" };
        Assert.True(withoutCoordinates.MoveNext());
        withoutCoordinates.GetPoint(out x, out y);
        Assert.True(double.IsNaN(x) && double.IsNaN(y));
    }

    [Fact]
    public void TableIteratorReadsValuesByFieldNameAndPoints()
    {
        var table = new Table();
        var id = (IAttribute)table.Attributes.AddAttribute("ID", "####");
        var lon = (IAttribute)table.Attributes.AddAttribute("LON", "####.####");
        var lat = (IAttribute)table.Attributes.AddAttribute("LAT", "####.####");
        var record = table.CreateRecord();
        record[id] = 1L;
        record[lon] = 7.5;
        record[lat] = 50.25;
        var fieldMap = new Dictionary<string, IAttribute> { { "ID", id } };

        var iterator = new SimpleRecord(table.GetAllRecords()) { FieldMap = fieldMap, XAttribute = lon, YAttribute = lat };
        // GetPoint before the first MoveNext throws, in the same way as a value read does for
        // RecycledRecord.
        Assert.Throws<InvalidOperationException>(() => iterator.GetPoint(out _, out _));
        Assert.True(iterator.MoveNext());
        Assert.Equal(1L, iterator.GetValue("ID"));
        iterator.GetPoint(out var x, out var y);
        Assert.Equal((7.5, 50.25), (x, y));
        Assert.False(iterator.MoveNext());

        // Leaving XAttribute unset gives NaN for both coordinates.
        var withoutCoordinates = new SimpleRecord(table.GetAllRecords()) { FieldMap = fieldMap, YAttribute = lat };
        Assert.True(withoutCoordinates.MoveNext());
        withoutCoordinates.GetPoint(out x, out y);
        Assert.True(double.IsNaN(x) && double.IsNaN(y));
    }
}
