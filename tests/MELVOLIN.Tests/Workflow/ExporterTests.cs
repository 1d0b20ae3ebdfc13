/*
 * Tests MelvolinTableExporter, which writes IMelvolinTable records into a file geodatabase. The
 * nested records are small implementations of the contract interfaces, and NativeWorkspaceTests
 * reuses them. Each export runs on the QueuedTask worker, and ReadBack opens the geodatabase again
 * to return the written rows and table definition. The cases cover table and field name
 * validation, unique table names, a feature class with null shapes, the error for a value that
 * does not fit its field, and the mapping of date formats to strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Workflow;
using Xunit;
using FieldType = MELVOLIN.Contracts.FieldType;
using GeometryType = MELVOLIN.Contracts.GeometryType;

namespace MELVOLIN.Tests.Workflow;

public class ExporterTests : IDisposable
{
    private readonly string _gdb = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.gdb");

    public void Dispose()
    {
        if (Directory.Exists(_gdb)) Directory.Delete(_gdb, true);
    }

    /// <summary>
    /// FieldIndex is always 0 and OriginalName is simply FieldName, which is all these tests need.
    /// </summary>
    internal sealed record Field(string FieldName, FieldType FieldType, string FieldFormat = null, bool IsShapeField = false)
        : IFieldDefinition
    {
        public string OriginalName => FieldName;
        public int FieldIndex => 0;
    }

    internal sealed record GeometryDefinition(GeometryType GeometryType, ISpatialReference SpatialReference) : IGeometryDefinition;

    internal sealed record Source(string SourceName, IList<IFieldDefinition> Fields, IGeometryDefinition GeometryDefinition)
        : IMelvolinTable;

    /// <summary>
    /// A field missing from the dictionary reads as null. The coordinates default to NaN, which the
    /// exporter turns into a null shape.
    /// </summary>
    internal sealed class Record(Dictionary<string, object> values, double x = double.NaN, double y = double.NaN)
        : IMelvolinRecord
    {
        public object GetValue(string fieldName) => values.GetValueOrDefault(fieldName);

        public void GetPoint(out double px, out double py) => (px, py) = (x, y);
    }

    // As the add-in does: the export runs on the QueuedTask worker.
    private Task<MelvolinTableExportResult> Export(IMelvolinTable table, params Record[] records) =>
        QueuedTask.Run(() => new MelvolinTableExporter().ExportToGeodatabase(table, records, _gdb, new SimpleProgress()));

    private List<Row> ReadBack(string tableName, out TableDefinition definition)
    {
        // The geodatabase is opened fresh, so the read sees what the export committed.
        using var geodatabase = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(_gdb)));
        var table = geodatabase.OpenDataset<Table>(tableName);
        definition = table.GetDefinition();
        var rows = new List<Row>();
        using (var cursor = table.Search(null))
        {
            while (cursor.MoveNext()) rows.Add(cursor.Current);
        }

        return rows;
    }

    /// <summary>
    /// Day has an unspecified kind and a time of 15:04, which the format theory shows in its
    /// output.
    /// </summary>
    private static readonly DateTime Day = new DateTime(2024, 3, 7, 15, 4, 0);

    [Fact]
    public async Task RecordsGoIntoANewTableWithAValidatedUniqueName()
    {
        // The source name starts with a digit and contains a space and "ä". These become a t_
        // prefix and underscores, giving t_2024_B_ume.
        var source = new Source("2024 Bäume", new List<IFieldDefinition>
        {
            new Field("Name", FieldType.Text, "tt.mm.jjjj"),
            new Field("Count", FieldType.Integer),
            new Field("Seen", FieldType.Date),
            new Field("Parent", FieldType.RelativeRow)
        }, null);

        // The Parent field is of type RelativeRow, and it does not appear among the exported
        // fields.
        var first = await Export(source,
            new Record(new() { ["Name"] = "Oak", ["Count"] = 3, ["Seen"] = Day, ["Parent"] = 9 }),
            new Record(new() { ["Name"] = Day }),
            new Record(new() { ["Name"] = 5 }));
        var second = await Export(source, new Record(new() { ["Name"] = "Elm" }));

        Assert.Equal(Path.Combine(_gdb, "t_2024_B_ume"), first.ConnectionPath);
        // Exporting the same name a second time adds the suffix _2 rather than overwriting the
        // table.
        Assert.Equal(Path.Combine(_gdb, "t_2024_B_ume_2"), second.ConnectionPath);
        Assert.False(first.IsLayer);

        var rows = ReadBack("t_2024_B_ume", out var definition);
        Assert.Equal(new[] { "OBJECTID", "Name", "Count", "Seen" }, definition.GetFields().Select(f => f.Name));
        // Text fields get the workspace's fixed TextFieldLength.
        Assert.Equal(MelvolinWorkspace.TextFieldLength, definition.GetFields()[1].Length);
        Assert.Equal(new long[] { 1, 2, 3 }, rows.Select(r => r.GetObjectID()));
        Assert.Equal(new object[] { "Oak", 3, Day }, new[] { rows[0]["Name"], rows[0]["Count"], rows[0]["Seen"] });
        // A date in a text field follows the field's format; any other value becomes null.
        Assert.Equal("07.03.2024", rows[1]["Name"]);
        Assert.Null(rows[2]["Name"]);
        Assert.Equal("Elm", Assert.Single(ReadBack("t_2024_B_ume_2", out _))["Name"]);
        using var workspace = new MelvolinWorkspace(_gdb);
        // True means the name had to change. Here a leading digit gets the prefix f_ and the space
        // becomes an underscore.
        Assert.True(workspace.ValidateFieldName("1st count", out var fieldName));
        Assert.Equal("f_1st_count", fieldName);
    }

    [Fact]
    public async Task PointRecordsGoIntoAFeatureClassAndNaNGivesANullShape()
    {
        var source = new Source("Trees", new List<IFieldDefinition>
        {
            new Field("Shape", FieldType.Geometry, IsShapeField: true),
            new Field("Height", FieldType.Double)
        }, new GeometryDefinition(GeometryType.Point, new MelvolinSpatialReference { Wkid = 4326 }));

        var result = await Export(source,
            new Record(new() { ["Height"] = 12.5 }, 13.4, 52.5),
            new Record(new() { ["Height"] = null }));

        Assert.True(result.IsLayer);
        var rows = ReadBack("Trees", out var definition);
        var featureClass = Assert.IsType<FeatureClassDefinition>(definition);
        Assert.Equal(4326, featureClass.GetSpatialReference().Wkid);
        // The shape field is written as "SHAPE", whatever name the source field has.
        var shape = definition.FindField("SHAPE");
        var point = Assert.IsType<MapPoint>(rows[0][shape]);
        Assert.Equal((13.4, 52.5, 12.5), (point.X, point.Y, rows[0]["Height"]));
        Assert.Null(rows[1][shape]);
        Assert.Null(rows[1]["Height"]);
    }

    [Fact]
    public async Task AValueThatDoesNotFitItsFieldNamesTheField()
    {
        var source = new Source("Counts", new List<IFieldDefinition> { new Field("Count", FieldType.Integer) }, null);

        // The text "many" cannot go into an Integer field, so the export fails with a message that
        // names the field and its type.
        var error = await Assert.ThrowsAsync<Exception>(() => Export(source, new Record(new() { ["Count"] = "many" })));

        Assert.Contains("Field Count:", error.Message);
        Assert.Contains("Integer", error.Message);
    }

    [Theory]
    [InlineData("t", "7")]
    [InlineData("m", "3")]
    [InlineData("j", "2024")]
    [InlineData("mm-jj", "03-24")]
    [InlineData("dd.MM.yyyy HH:mm", "07.03.2024 15:04")]
    [InlineData("%", null)]
    public void ConvertToStringMapsTheTableFormats(string format, string expected) =>
        Assert.Equal(expected ?? Day.ToShortDateString(), MelvolinTableExporter.ConvertToString(Day, format));
}
