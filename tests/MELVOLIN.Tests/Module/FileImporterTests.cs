using System;
using System.IO;
using System.Linq;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Module.Model;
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
        var definition = MelvolinImportDefinitionEnvironment.GetAllImportDefinitions()
            .Single(d => ";" == d.Delimiter);
        var result = Import("ID;Name;Lat;Lon\n1;Bonn;50.73;7.1\n2;\"Köln; Mitte\";50.94;6.96\n3;;51.0;7\n4;Siegburg;50.8;7.2\n",
            definition, 2, 2);

        Assert.Equal(new[] { "ID", "Name", "Lat", "Lon" }, result.FieldDefinitions.Select(f => f.FieldName));
        Assert.Equal(new[] { FieldType.Integer, FieldType.String, FieldType.Double, FieldType.Double },
            result.FieldDefinitions.Select(f => f.FieldType));
        Assert.Equal(typeof(double), result.Table.Columns["Lat"].DataType);
        Assert.Equal(2, result.Table.Rows.Count);
        Assert.Equal(new object[] { 2L, "Köln; Mitte", 50.94, 6.96 }, result.Table.Rows[0].ItemArray);
        Assert.Equal(new object[] { 3L, DBNull.Value, 51.0, 7.0 }, result.Table.Rows[1].ItemArray);
    }

    [Fact]
    public void WithoutHeaderFieldsAreNumberedAndMixedValuesAreText()
    {
        var result = Import("1,a\n2.5,3\n", new MelvolinImportDefinition("Comma", ",", false), 1, 10);

        Assert.Equal(new[] { "Field1", "Field2" }, result.FieldDefinitions.Select(f => f.FieldName));
        Assert.Equal(new[] { FieldType.Double, FieldType.String }, result.FieldDefinitions.Select(f => f.FieldType));
        Assert.Equal(new object[] { 1.0, "a" }, result.Table.Rows[0].ItemArray);
    }

    [Fact]
    public void AnEditableDefinitionKeepsItsTaggedFieldAndAReadOnlyOneKeepsItsFields()
    {
        var editable = new MelvolinImportDefinition("Comma", ",", true);
        var latitude = new MelvolinFieldDefinition(5, "Lat") { FieldTag = FieldTag.Latitude };
        editable.FieldDefinitions.Add(latitude);
        var found = Import("Name,Lat\nBonn,50.73\n", editable, 1, 10);
        Assert.Same(latitude, found.FieldDefinitions[1]);
        Assert.Equal((1, FieldType.Double, true), (latitude.FieldIndex, latitude.FieldType, latitude.IsShapeField));

        var readOnly = new MelvolinImportDefinition("Fixed", ",", true, true);
        readOnly.FieldDefinitions.Add(new MelvolinFieldDefinition(1, "Y") { FieldType = FieldType.Double });
        var kept = Import("Name,Lat,Other\nBonn,50.73,x\nKöln,oops,y\n", readOnly, 1, 10);
        Assert.Same(readOnly.FieldDefinitions, kept.FieldDefinitions);
        Assert.Equal("Y", kept.Table.Columns.Cast<System.Data.DataColumn>().Single().ColumnName);
        Assert.Equal(new object[] { 50.73, DBNull.Value }, kept.Table.Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
    }
}
