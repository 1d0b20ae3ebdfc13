/*
 * Tests MelvolinFileImporter.ImportFile on delimited text. Each test instance writes one temporary
 * file, and Dispose deletes it. Import writes the text and asks for count records, starting at
 * data record start, counted from 1 after any header. The tests cover field names taken from a
 * header or numbered, types inferred from values, definitions that the import fills in or keeps
 * unchanged, export of imported rows as points to a file geodatabase, and files the importer can't
 * read.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Geodatabase = ArcGIS.Core.Data.Geodatabase;
using FileGeodatabaseConnectionPath = ArcGIS.Core.Data.FileGeodatabaseConnectionPath;
using Table = ArcGIS.Core.Data.Table;
using MapPoint = ArcGIS.Core.Geometry.MapPoint;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Module.Model;
using MELVOLIN.Pro.Workflow;
using MELVOLIN.WPF.UI.ViewModel;
using Xunit;

namespace MELVOLIN.Tests.Module;

public class FileImporterTests : IDisposable
{
    private readonly string _file = Path.GetTempFileName();

    public void Dispose() => File.Delete(_file);

    private MelvolinFileImportResult Import(string text, MelvolinImportDefinition definition, ulong start, ulong count)
    {
        File.WriteAllText(_file, text);
        return new MelvolinFileImporter().ImportFile(_file, definition, start, count);
    }

    [Fact]
    public void ReadsTheChosenRecordsWithFieldsFoundInTheFile()
    {
        // Takes the one built-in definition whose delimiter is a semicolon; Single fails if there
        // is none or there are several.
        var definition = MelvolinImportDefinitionEnvironment.GetAllImportDefinitions()
            .Single(d => ";" == d.Delimiter);
        // Start 2 and count 2 pick the second and third data records, IDs 2 and 3. The quoted
        // "Köln; Mitte" stays one field, semicolon included.
        var result = Import("ID;Name;Lat;Lon\n1;Bonn;50.73;7.1\n2;\"Köln; Mitte\";50.94;6.96\n3;;51.0;7\n4;Siegburg;50.8;7.2\n",
            definition, 2, 2);

        Assert.Equal(new[] { "ID", "Name", "Lat", "Lon" }, result.FieldDefinitions.Select(f => f.FieldName));
        Assert.Equal(new[] { FieldType.Integer, FieldType.String, FieldType.Double, FieldType.Double },
            result.FieldDefinitions.Select(f => f.FieldType));
        Assert.Equal(typeof(double), result.Table.Columns["Lat"].DataType);
        Assert.Equal(2, result.Table.Rows.Count);
        // Integer values come back as long, so ID 2 is 2L.
        Assert.Equal(new object[] { 2L, "Köln; Mitte", 50.94, 6.96 }, result.Table.Rows[0].ItemArray);
        // Record 3's empty Name becomes DBNull, and its Lon "7" becomes 7.0 because the column is
        // Double.
        Assert.Equal(new object[] { 3L, DBNull.Value, 51.0, 7.0 }, result.Table.Rows[1].ItemArray);
    }

    [Fact]
    public void WithoutHeaderFieldsAreNumberedAndMixedValuesAreText()
    {
        // The third constructor argument says whether the file has a header; with false, the
        // fields are named Field1, Field2 and so on.
        var result = Import("1,a\n2.5,3\n", new MelvolinImportDefinition("Comma", ",", false), 1, 10);

        Assert.Equal(new[] { "Field1", "Field2" }, result.FieldDefinitions.Select(f => f.FieldName));
        // The first column holds 1 and 2.5, so it is Double and 1 is read as 1.0. The second mixes
        // "a" and 3, so it is String.
        Assert.Equal(new[] { FieldType.Double, FieldType.String }, result.FieldDefinitions.Select(f => f.FieldType));
        Assert.Equal(new object[] { 1.0, "a" }, result.Table.Rows[0].ItemArray);
    }

    [Fact]
    public void AnEditableDefinitionKeepsItsTaggedFieldAndAReadOnlyOneKeepsItsFields()
    {
        var editable = new MelvolinImportDefinition("Comma", ",", true);
        // The predefined field has index 5, but the file's Lat column is at 1. The importer
        // matches the field by name, sets its index and type on this same object, and the Latitude
        // tag makes it a shape field.
        var latitude = new MelvolinFieldDefinition(5, "Lat") { FieldTag = FieldTag.Latitude };
        editable.FieldDefinitions.Add(latitude);
        var found = Import("Name,Lat\nBonn,50.73\n", editable, 1, 10);
        Assert.Same(latitude, found.FieldDefinitions[1]);
        Assert.Equal((1, FieldType.Double, true), (latitude.FieldIndex, latitude.FieldType, latitude.IsShapeField));

        // With the fourth argument true, the definition is read-only: its field list comes back as
        // the same object, and the table gets only its one column, Y. Y is read from file index 1,
        // and the Other column is dropped.
        var readOnly = new MelvolinImportDefinition("Fixed", ",", true, true);
        readOnly.FieldDefinitions.Add(new MelvolinFieldDefinition(1, "Y") { FieldType = FieldType.Double });
        var kept = Import("Name,Lat,Other\nBonn,50.73,x\nKöln,oops,y\n", readOnly, 1, 10);
        Assert.Same(readOnly.FieldDefinitions, kept.FieldDefinitions);
        Assert.Equal("Y", kept.Table.Columns.Cast<System.Data.DataColumn>().Single().ColumnName);
        // "oops" can't be read as Double, so that cell becomes DBNull and the import still
        // succeeds.
        Assert.Equal(new object[] { 50.73, DBNull.Value }, kept.Table.Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
    }

    [Fact]
    public async Task ApprovedImportOpensTheWholeFileWithPointsFromTheChosenColumns()
    {
        var definition = new MelvolinImportDefinition("Semicolon", ";", true);
        // Record i lies at latitude 50 + i/100 and longitude 7 + i/100; for example, P1 is at
        // (50.01, 7.01).
        var lines = Enumerable.Range(1, 20).Select(i => $"P{i};{50 + i / 100.0};{7 + i / 100.0}");
        // ulong.MaxValue as the count reads the file to its end, so all 20 records come back.
        var result = Import("Name;Breite;Länge\n" + string.Join("\n", lines), definition, 1, ulong.MaxValue);
        Assert.Equal(20, result.Table.Rows.Count);

        // The tab as TableViewsViewModel.AddTable makes it, exported as CreateMapMemberCommand does.
        var tab = new MelvolinUserControlViewModel(new AxTable.Table())
        {
            SourceName = "points", CoordinateExtractor = new MelvolinCoordinateExtractor("Länge", "Breite"),
            GeometryDefinition = new MelvolinGeometryDefinition { GeometryType = GeometryType.Point, SpatialReference = new MelvolinSpatialReference { Wkid = 4326 } }
        };
        // The tab's attributes are added in file order (Name, Breite, Länge), each with the format
        // that matches its field type.
        foreach (var field in result.FieldDefinitions)
            tab.Attributes.AddAttribute(field.FieldName, MelvolinTableModel.GetAttributeFormat(field.FieldType));
        // Records are passed as a 20 × 3 two-dimensional array, indexed by row and then by column.
        Array records = new object[20, 3];
        for (var i = 0; i < 20; i++)
            for (var j = 0; j < 3; j++) records.SetValue(result.Table.Rows[i][j], i, j);
        tab.AppendRecords(ref records);
        var gdb = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.gdb");
        // Export runs inside QueuedTask.Run, the Pro SDK's worker thread for geodatabase calls.
        await QueuedTask.Run(() => tab.Export(gdb, new SimpleProgress()));

        using var geodatabase = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(gdb)));
        using var cursor = geodatabase.OpenDataset<Table>("points").Search(null);
        var points = new List<MapPoint>();
        while (cursor.MoveNext()) points.Add((MapPoint)cursor.Current["SHAPE"]);
        Directory.Delete(gdb, true);
        // The extractor's first column gives X, so X comes from Länge and Y from Breite; for i =
        // 1, the expected point is (7.01, 50.01).
        Assert.Equal(Enumerable.Range(1, 20).Select(i => (7 + i / 100.0, 50 + i / 100.0)), points.Select(p => (p.X, p.Y)));
    }

    [Theory]
    [InlineData("Name,Note\nBonn,\"open\n")]
    [InlineData("Name,Name\nBonn,Köln\n")]
    public void AFileThatCantBeReadGivesNoResult(string text) =>
        Assert.Null(Import(text, new MelvolinImportDefinition("Comma", ",", true), 1, 12));
}
