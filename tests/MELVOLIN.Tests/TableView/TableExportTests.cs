/*
 * Exports a view-model tab that has point geometry into a new file geodatabase, on the QueuedTask
 * worker, and reads the result back. The geodatabase path is unique for each test instance, and
 * Dispose deletes it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using MELVOLIN.Pro.Workflow;
using Xunit;

namespace MELVOLIN.Tests.TableView;

public class TableExportTests : IDisposable
{
    private readonly string _gdb = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.gdb");

    public void Dispose()
    {
        if (Directory.Exists(_gdb)) Directory.Delete(_gdb, true);
    }

    [Fact]
    public async Task ATabBecomesAPointFeatureClassWithValidUniqueFieldNames()
    {
        // The names test field name validation. OBJECTID clashes with the system field and becomes
        // OBJECTID_2. The leading digit gets an f_ prefix, the case-only duplicate gets _2, and
        // "-" comes out as f_4.
        var tab = ToolbarTests.CreateTab(new[] { "OBJECTID", "1st name", "1ST NAME", "-", "lon", "lat" },
            new[] { "####", "", "", "", "####.####", "####.####" },
            new object[] { 7L, "Oak", "a", "x", 13.4, 52.5 }, new object[] { 8L, "Elm", null, null, null, 50.0 });
        tab.SourceName = "trees.csv";
        tab.DefineGeometryColumns();

        var result = await QueuedTask.Run(() => tab.Export(_gdb, new SimpleProgress()));

        // The table is named after SourceName with the dot replaced, and it counts as a layer
        // because geometry columns were defined.
        Assert.Equal((Path.Combine(_gdb, "trees_csv"), true, true), (result.ConnectionPath, result.IsLayer, result.ShouldBeRegistered));
        using var geodatabase = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(_gdb)));
        var table = geodatabase.OpenDataset<Table>("trees_csv");
        Assert.Equal(new[] { "OBJECTID", "OBJECTID_2", "f_1st_name", "f_1ST_NAME_2", "f_4", "lon", "lat", "SHAPE" },
            table.GetDefinition().GetFields().Select(f => f.Name));
        using var cursor = table.Search(null);
        Assert.True(cursor.MoveNext());
        var point = Assert.IsType<MapPoint>(cursor.Current["SHAPE"]);
        Assert.Equal((13.4, 52.5, 7L, "Oak", "x"), (point.X, point.Y, Convert.ToInt64(cursor.Current["OBJECTID_2"]), cursor.Current["f_1st_name"], cursor.Current["f_4"]));
        Assert.True(cursor.MoveNext());
        // The second row has no lon value, so its shape is null.
        Assert.Null(cursor.Current["SHAPE"]);
    }
}
