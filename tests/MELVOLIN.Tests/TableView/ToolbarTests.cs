/*
 * Builds view-model tabs over in-memory tables and runs toolbar work on them: deleting qualified
 * records, defining point geometry columns, setting the spatial reference, and a save and reload
 * round trip. CreateTab is also used by the table export tests. Values turns a tab's records into
 * invariant-culture strings so that two tabs can be compared cell by cell.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using AxTable;
using MELVOLIN.Contracts;
using MELVOLIN.WPF.UI.ViewModel;
using Xunit;

namespace MELVOLIN.Tests.TableView;

/// <summary>
/// The toolbar commands' work on a tab's view model, over the table stand-in.
/// </summary>
public class ToolbarTests
{
    /// <summary>
    /// The names and formats arrays must have the same length. Each row's values are assigned to
    /// the attributes by position.
    /// </summary>
    internal static MelvolinUserControlViewModel CreateTab(string[] names, string[] formats, params object[][] rows)
    {
        var table = new Table();
        var attributes = names.Select((name, i) => (IAttribute)table.Attributes.AddAttribute(name, formats[i])).ToList();
        foreach (var row in rows)
        {
            var record = table.CreateRecord();
            for (var i = 0; i < row.Length; i++) record[attributes[i]] = row[i];
        }

        return new MelvolinUserControlViewModel(table);
    }

    private static string[,] Values(MelvolinUserControlViewModel tab)
    {
        // The tests rely on an empty id list qualifying every record, so the array holds the whole
        // table.
        tab.QualifyRecords(new long[0]);
        Array records = new object[tab.QualifiedRecordCount, tab.LeafAttributeCount];
        tab.GetQualifiedRecordsAsArray(ref records);
        var values = new string[records.GetLength(0), records.GetLength(1)];
        for (var i = 0; i < records.GetLength(0); i++)
            for (var j = 0; j < records.GetLength(1); j++)
                values[i, j] = Convert.ToString(records.GetValue(i, j), CultureInfo.InvariantCulture);
        return values;
    }

    [Fact]
    public void DeleteRemovesTheQualifiedRecordsOfAnUnconnectedTab()
    {
        var tab = CreateTab(new[] { "ID", "Name" }, new[] { "####", "" }, new object[] { 1L, "a" },
            new object[] { 2L, "b" }, new object[] { 3L, "c" });
        // Records 1 and 3 are qualified, so only record 2 remains after the delete.
        tab.QualifyRecords(new long[] { 1, 3 });

        Assert.True(tab.DeleteRecordsToolbarCommand.CanExecute(null));
        tab.DeleteQualifiedRecords();

        Assert.Equal(new[,] { { "2", "b" } }, Values(tab));
        tab.IsConnected = true;
        // Once the tab is connected, the delete command is disabled.
        Assert.False(tab.DeleteRecordsToolbarCommand.CanExecute(null));
    }

    [Fact]
    public void GeometryColumnsNeedAnXAndYAttribute()
    {
        var tab = CreateTab(new[] { "Name", "X" }, new[] { "", "####.####" });
        // A table with only an X-like attribute gets no geometry definition.
        Assert.False(tab.DefineGeometryColumns());
        Assert.Null(tab.GeometryDefinition);

        // The tab has no geometry definition at this point, and it is replaced on the next line.
        tab.SetSpatialReference(25832);
        tab = CreateTab(new[] { "Name", "Rechtswert", "Hochwert" }, new[] { "", "####.####", "####.####" });
        Assert.True(tab.DefineGeometryColumns());
        // Rechtswert and Hochwert are taken as coordinates, and the definition starts with WKID
        // 4326.
        Assert.Equal((GeometryType.Point, 4326), (tab.GeometryDefinition.GeometryType, tab.GeometryDefinition.SpatialReference.Wkid));
        tab.SetSpatialReference(25832);
        Assert.Equal((GeometryType.Point, 25832), (tab.GeometryDefinition.GeometryType, tab.GeometryDefinition.SpatialReference.Wkid));
    }

    [Fact]
    public void ASavedTableOpensAsTheSameTable()
    {
        // The header comma, the quotes and comma in a value, and the null check that the save
        // format escapes and restores them.
        var tab = CreateTab(new[] { "ID", "Name, full", "Height" }, new[] { "####", "", "####.####" },
            new object[] { 1L, "Oak, \"old\"", 12.5 }, new object[] { 2L, null, 3.0 });
        var file = Path.GetTempFileName();

        tab.SaveFile(file);
        var reopened = new MelvolinUserControlViewModel(new Table());
        reopened.LoadFile(file, true, false, true);
        File.Delete(file);

        Assert.Equal(new[] { "ID", "Name, full", "Height" }, reopened.Attributes.Attributes.Select(a => a.Name));
        Assert.Equal(Values(tab), Values(reopened));
    }
}
