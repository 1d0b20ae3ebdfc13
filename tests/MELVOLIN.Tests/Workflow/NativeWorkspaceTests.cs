/*
 * Tests MelvolinNativeWorkspace, which goes through the Esri.FileGDB API directly. It creates
 * tables and point feature classes, writes rows through one reused row buffer, and reads them back
 * with MelvolinNativeRowCursor. The cases cover how values are stored, table and field name
 * validation, and the zero-based ids of MelvolinFakeRowCursor. Each test uses its own temporary
 * geodatabase, which Dispose deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Esri.FileGDB;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Workflow;
using Xunit;
using static MELVOLIN.Tests.Workflow.ExporterTests;
using FieldType = MELVOLIN.Contracts.FieldType;
using GeometryType = MELVOLIN.Contracts.GeometryType;

namespace MELVOLIN.Tests.Workflow;

public class NativeWorkspaceTests : IDisposable
{
    private readonly string _gdb = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.gdb");

    public void Dispose()
    {
        if (Directory.Exists(_gdb)) Directory.Delete(_gdb, true);
    }

    /// <summary>
    /// The table path needs a leading backslash, and each named field is looked up with FindField
    /// before its value is read.
    /// </summary>
    private List<object[]> ReadBack(string table, params string[] fields)
    {
        using var cursor = new MelvolinNativeRowCursor(_gdb, "\\" + table);
        var rows = new List<object[]>();
        while (cursor.MoveNext())
        {
            rows.Add(fields.Select(f => cursor.Current.GetValue(cursor.FindField(f))).ToArray());
        }

        return rows;
    }

    [Fact]
    public void TablesAndPointFeatureClassesAreWrittenAndReadBack()
    {
        var when = new DateTime(2024, 3, 7);
        // The workspace is disposed at the end of this block, before ReadBack opens its own cursor
        // on the geodatabase.
        using (var workspace = new MelvolinNativeWorkspace(_gdb))
        {
            using (var table = workspace.CreateTable("Trees", new List<IFieldDefinition>
                   {
                       new Field("Name", FieldType.Text), new Field("Count", FieldType.Integer),
                       new Field("Seen", FieldType.Date), new Field("Height", FieldType.Double)
                   }))
            using (var buffer = table.CreateRowBuffer())
            {
                // The first row is plain. The second has text longer than the field, an integer
                // given as text, DBNull and null. The third has empty text, an int instead of a
                // long, and nulls.
                foreach (var (name, count, seen, height) in new (object, object, object, object)[]
                         {
                             ("Oak", 3L, when, 12.5), (new string('x', 10000), "many", DBNull.Value, null), ("", 1, null, null)
                         })
                {
                    // The buffer is reused for every row, so each field is set again before each
                    // insert.
                    buffer.Set("Name", name);
                    buffer.Set("Count", count);
                    buffer.Set("Seen", seen);
                    buffer.Set("Height", height);
                    table.InsertRow();
                }
            }

            using (var points = workspace.CreateFeatureClass("Spots", new List<IFieldDefinition>
                   {
                       new Field("Shape", FieldType.Geometry, IsShapeField: true), new Field("Label", FieldType.Text)
                   }, new GeometryDefinition(GeometryType.Point, new MelvolinSpatialReference { Wkid = 4326 })))
            using (var buffer = points.CreateRowBuffer())
            {
                buffer.SetPoint(13.4, 52.5);
                buffer.Set("Label", "A");
                points.InsertRow();
                // The buffer still holds the point from the previous row, so the geometry is
                // cleared explicitly.
                buffer.SetNullGeometry();
                buffer.Set("Label", "B");
                points.InsertRow();
            }

            // A spatial reference the workspace does not know gives no feature class.
            Assert.Null(workspace.CreateFeatureClass("Elsewhere", new List<IFieldDefinition>(),
                new GeometryDefinition(GeometryType.Point, new MelvolinSpatialReference { Wkid = 25832 })));
            // Sorting removes any dependence on the order in which the workspace lists its tables.
            Assert.Equal(new[] { "Spots", "Trees" }, workspace.GetTableDefinitions().Select(d => d.TableName).Order());
        }

        var rows = ReadBack("Trees", "objectid", "Name", "Count", "Seen", "Height");
        // The object id starts at 1, and the long 3L comes back as the int 3.
        Assert.Equal(new object[] { 1, "Oak", 3, when, 12.5 }, rows[0]);
        // Text is cut to the field length, an unreadable integer becomes Int32.MinValue, empty text null.
        Assert.Equal(new object[] { 2, new string('x', 9999), int.MinValue, null, null }, rows[1]);
        // A plain int is stored just as the long in row 1 is.
        Assert.Equal(new object[] { 3, null, 1, null, null }, rows[2]);

        var spots = ReadBack("Spots", "Shape", "Label");
        // The shape is read as a PointShapeBuffer, and the coordinates are in its point field.
        var point = Assert.IsType<PointShapeBuffer>(spots[0][0]).point;
        Assert.Equal((13.4, 52.5, "A"), (point.x, point.y, spots[0][1]));
        Assert.Equal(new object[] { null, "B" }, spots[1]);
        // Opening a cursor on a table that does not exist throws from the constructor.
        Assert.Throws<FileGDBException>(() => new MelvolinNativeRowCursor(_gdb, "\\Missing"));
    }

    [Fact]
    public void ValidatedNamesAreCleanedAndUnique()
    {
        using var workspace = new MelvolinNativeWorkspace(_gdb);
        // This table exists only so that the next validation hits a name clash.
        workspace.CreateTable("T2024_data", new List<IFieldDefinition>()).Dispose();

        // The leading digit gets the prefix T and the space becomes an underscore, giving
        // T2024_data. That name is taken, so _2 is added.
        Assert.True(workspace.ValidateTableName("2024 data", out var tableName));
        Assert.Equal("T2024_data_2", tableName);
        // False means the name was already valid and is returned unchanged.
        Assert.False(workspace.ValidateTableName("Trees", out tableName));
        Assert.True(workspace.ValidateTableName(null, out tableName));
        // A null name becomes the bare prefix "T".
        Assert.Equal("T", tableName);

        var fields = new[] { "Name", "1st", "OBJECTID", "shape", "a-b" }.Select(f =>
            (workspace.ValidateFieldName(f, out var validated), validated));
        // OBJECTID and shape clash with reserved names and get _2. A leading digit gets the prefix
        // F, and the hyphen becomes an underscore.
        Assert.Equal(new[] { (false, "Name"), (true, "F1st"), (true, "OBJECTID_2"), (true, "shape_2"), (true, "a_b") }, fields);
    }

    [Fact]
    public void AFakeCursorYieldsItsRowCount()
    {
        using var cursor = new MelvolinFakeRowCursor(2);
        var ids = new List<long>();
        while (cursor.MoveNext()) ids.Add(cursor.Current.GetObjectId());

        // Two rows yield object ids counted from 0.
        Assert.Equal(new long[] { 0, 1 }, ids);
    }
}
