/*
 * Tests table analysis helpers from the WPF view model. The quality score is computed from how
 * complete each attribute's values are in a loaded CSV file. CoordinateAttributeVisitor picks X
 * and Y attributes by name or by order. AttributeFormatScan decides a number format from the
 * decimal separator seen in scanned values. Tables are built either by loading a temporary file or
 * by adding attributes directly.
 */
using System.IO;
using System.Linq;
using AxTable;
using MELVOLIN.WPF.UI.Model;
using MELVOLIN.WPF.UI.ViewModel;
using Xunit;

namespace MELVOLIN.Tests.TableView;

public class AnalysisTests
{
    private static IAttribute Add(Table table, string name, string format = "") =>
        (IAttribute)table.Attributes.AddAttribute(name, format);

    [Fact]
    public void QualityScoreOfALoadedFileIsItsCompleteness()
    {
        var file = Path.GetTempFileName();
        // There are four data rows. The quoted "Main St, 4" stays one value, Name is empty in row
        // 2, and Note counts as filled only in row 4, so the blank in row 3 does not count.
        File.WriteAllText(file, "ID,Name,Note\n1,\"Main St, 4\",\n2,,\n3,Elm, \n4,Oak,x\n");
        var table = new Table();
        // The import options are set on the table before LoadFile so that the load uses them.
        ImportDefinitionEnvironment.UpdateTableOptions(table);
        table.LoadFile(file, false);
        File.Delete(file);

        var result = MelvolinUserControlViewModel.CalculateQualityScore(table, "parcels.csv");

        Assert.Equal("parcels.csv", result.Name);
        Assert.Equal(new[] { ("ID", 100), ("Name", 75), ("Note", 25) },
            result.AttributeResults.Select(a => (a.Name, a.Score)));
        Assert.All(result.AttributeResults, a => Assert.Same(result, a.TableQualityResult));
        // The table score is the mean of 100, 75 and 25, which is 66.67, reported as 67.
        Assert.Equal(67, result.Score);

        var empty = new Table();
        Add(empty, "ID");
        // A table with an attribute but no records scores 0.
        Assert.Equal(0, MelvolinUserControlViewModel.CalculateQualityScore(empty, "empty").Score);
    }

    [Fact]
    public void CoordinateAttributesAreDoublesNamedAsCoordinates()
    {
        var table = new Table();
        Add(table, "X");
        var lat = Add(table, "lat", "####.####");
        Add(table, "Name");
        var longitude = Add(table, "Longitude", "####.####");
        Add(table, "Rechtswert", "####.####");

        // By default the visitor matches names, so "Longitude" becomes X and "lat" becomes Y. "X"
        // has no decimal format, and "Rechtswert" is not picked while these two are present.
        var visitor = new CoordinateAttributeVisitor();
        visitor.VisitGroup(table.Attributes);
        Assert.Same(longitude, visitor.XAttribute);
        Assert.Same(lat, visitor.YAttribute);

        var byOrder = new CoordinateAttributeVisitor();
        // With the second argument false, the first two coordinate attributes in attribute order
        // become X and Y, so lat is X here.
        byOrder.VisitGroup(table.Attributes, false);
        Assert.Same(lat, byOrder.XAttribute);
        Assert.Same(longitude, byOrder.YAttribute);
    }

    [Theory]
    [InlineData("####,####", "1,5", "2,25", "3")]
    [InlineData("####.####", "1.5", "2.25", "3")]
    [InlineData("####,####", "12", "3", null)]
    [InlineData("", "abc", "n/a", "")]
    public void NumberFormatScanVotesForTheSeparatorTheValuesUse(string expected, params string[] values)
    {
        var attribute = Add(new Table(), "Value");
        var scan = new AttributeFormatScan(attribute);
        foreach (var value in values)
        {
            scan.Scan(value);
        }

        // The scan changes the attribute's Format only when UpdateAttributeFormat is called.
        scan.UpdateAttributeFormat();
        Assert.Equal(expected, attribute.Format);
    }
}
