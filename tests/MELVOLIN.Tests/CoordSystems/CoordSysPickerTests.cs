/*
 * Checks the coordinate system picker's view model: the category tree it builds for a UI culture,
 * lookup by WKID, favourites saved to a file and read into a new tree, and filtering by name. Each
 * test builds a fresh view model through Load. Load switches the UI culture only around the
 * constructor call, so the tree's names come from that language's list. Tree casts the view
 * model's categories to the collection that offers indexing and Find.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MELVOLIN.UI;
using MELVOLIN.UI.Model;
using MELVOLIN.UI.ViewModel;
using Xunit;

namespace MELVOLIN.Tests.CoordSystems;

// The picker's tree is static, so these tests share one class and run one after another.
public class CoordSysPickerTests
{
    static CoordSysPickerViewModel Load(string culture)
    {
        // The culture is restored in finally, so a constructor that throws doesn't leave the test
        // thread in another language for the tests after it.
        var previous = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        try
        {
            return new CoordSysPickerViewModel();
        }
        finally
        {
            CultureInfo.CurrentUICulture = previous;
        }
    }

    static CoordSystemCategoryCollection Tree(CoordSysPickerViewModel vm) =>
        (CoordSystemCategoryCollection)vm.CategoryCoordinateSystems;

    [Theory]
    [InlineData("en-US", "Favorites", "Geographic", "Projected", "Europe", "UTM, Europe", "National Grids, Germany")]
    [InlineData("de-DE", "Favoriten", "Geographisch", "Projiziert", "Europa", "UTM, Europa", "Landeskoordinatensysteme, Deutschland")]
    public void TreeIsBuiltFromTheEmbeddedListOfTheUiLanguage(string culture, string favorites, string geographic,
        string projected, string europe, string utmEurope, string germany)
    {
        var tree = Tree(Load(culture));

        // The category order is fixed, with favourites at index 0, geographic at 1 and projected
        // at 2, and the indexing below relies on it.
        Assert.Equal(new[] { favorites, geographic, projected }, tree.Select(c => c.Name));
        var regions = tree[1].CoordSystems.Cast<CoordSystemRegion>().ToList();
        // Four geographic systems across all regions, and five projected ones below. These counts
        // follow the embedded list, so adding a system to it changes them.
        Assert.Equal(4, regions.Sum(r => r.CoordSystems.Count));
        var etrs = (CoordSystemInfo)regions.Single(r => r.Name == europe).CoordSystems[0];
        // Parents link upwards: a region points to its category, and a system points to its
        // region.
        Assert.Same(tree[1], regions[0].ParentCoordSystem);
        Assert.Same(regions.Single(r => r.Name == europe), etrs.ParentCoordSystem);
        // Only category and region names change with the culture. A system's name and display name
        // are the same in both languages, while its Category holds the translated category name.
        Assert.Equal(("ETRS 1989 (ETRS89)", "ETRS 1989", 4258, geographic), (etrs.Name, etrs.Displayname, etrs.Wkid, etrs.Category));
        Assert.Equal(("D_ETRS_1989", "GRS_1980", "Degree"), (etrs.Datum, etrs.Speroid, etrs.Unit));

        var utm = tree[2].CoordSystems.Cast<CoordSystemRegion>().Single(r => r.Name == utmEurope);
        // The UTM zones for Europe come in list order, 25832 before 25833.
        Assert.Equal(new[] { 25832, 25833 }, utm.CoordSystems.Cast<CoordSystemInfo>().Select(i => i.Wkid));
        Assert.Equal(5, tree[2].CoordSystems.Cast<CoordSystemRegion>().Sum(r => r.CoordSystems.Count));

        // Finding by WKID searches every category and region.
        var dhdn = tree.Find(31467);
        // 31467 lies in the projected category, under the region of Germany's national grids.
        Assert.Equal(("DHDN 3 Degree Gauss Zone 3", projected, "D_Deutsches_Hauptdreiecksnetz", "Bessel_1841"),
            (dhdn.Displayname, dhdn.Category, dhdn.Datum, dhdn.Speroid));
        Assert.Equal(germany, ((CoordSystemRegion)dhdn.ParentCoordSystem).Name);
        // ToString gives the system's well-known text, with the name wrapped in doubled single
        // quotes.
        Assert.StartsWith("PROJCS[''DHDN_3_Degree_Gauss_Zone_3''", dhdn.ToString());
        Assert.Equal(4326, tree.Find(4326).Wkid);
        // An unknown WKID gives null and does not throw.
        Assert.Null(tree.Find(9999));
    }

    [Fact]
    public void FavouritesAreSavedAsJsonAndComeBackWithTheirSystem()
    {
        // The favourites are saved under this name in the user's Documents folder, so finally
        // deletes the file. The path is joined with a backslash.
        var file = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\favorites.txt";
        try
        {
            var tree = Tree(Load("en-US"));
            // A copy of the projected 3857 entry goes to the top of the favourites, and the whole
            // favourites list is then saved.
            tree[0].CoordSystems.Insert(0, new CoordSystemInfo(tree.Find(3857)));
            FavoritesClass.SaveFavorites(tree[0].CoordSystems);

            // A new view model reads the file back. The favourite returns with the full data from
            // the embedded list, and its parent is the new favourites category.
            tree = Tree(Load("en-US"));
            var favorite = (CoordSystemInfo)tree[0].CoordSystems.Single();
            Assert.Equal((3857, "WGS 1984 Web Mercator (auxiliary sphere)", "D_WGS_1984"),
                (favorite.Wkid, favorite.Displayname, favorite.Datum));
            Assert.Same(tree[0], favorite.ParentCoordSystem);
            Assert.True(tree[0].Exists(3857));
            // Find returns the favourite's own object, not the projected entry for 3857, so
            // favourites are searched first.
            Assert.Same(favorite, tree.Find(3857));

            // Removing the last favourite is saved as well.
            tree[0].CoordSystems.Remove(favorite);
            FavoritesClass.SaveFavorites(tree[0].CoordSystems);
            // After saving an empty list, a reload gives an empty favourites category.
            Assert.Empty(Tree(Load("en-US"))[0].CoordSystems);
            // No favourites folder of the desktop applications here: none read from there.
            Assert.Empty(FavoritesClass.ReadArcGisProFavorites());
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void AnExactNameEndsTheSearchWithThatOneSystem()
    {
        var vm = Load("en-US");
        // "WGS 1984" is 4326's name and part of two projected names found after it.
        vm.Filter("WGS 1984");

        // Only 4326 remains in the filtered list, and it comes back already selected.
        var hit = (CoordSystemInfo)Assert.Single(vm.FilteredCoordSystems);
        Assert.Equal(4326, hit.Wkid);
        Assert.True(hit.IsSelected);
    }
}
