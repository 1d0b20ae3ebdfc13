/*
 * Builds the tree the picker shows: a favourites category read through FavoritesClass, then
 * geographic and projected categories filled from the embedded list and grouped into regions by
 * path. Filter searches that tree by setting the IsVisible and IsExpanded flags the view shows. A
 * single hit is shown alone with its ancestors expanded, and it is selected. Selection from the
 * view arrives through SelectedObject, which also sets SelectedCoordSystemInfo for the dialog. The
 * tree is kept in a static field, so each new instance rebuilds it and replaces the one seen by
 * earlier instances.
 */
using System.Text.RegularExpressions;
using MELVOLIN.UI.Commands;
using MELVOLIN.UI.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace MELVOLIN.UI.ViewModel
{
  internal class CoordSysPickerViewModel : INotifyPropertyChanged
  {
    //These constants are needed to parse the WKT strings
    private const string datum = "DATUM";
    private const string spheroid = "SPHEROID";
    private const string primem = "PRIMEM";
    private const string unit = "UNIT";
    

    //Property <FilteredCoordSystems> 
    public List<CoordSystemBase> FilteredCoordSystems { get; set; }
    //Property <SelectedCoordSystemInfo>
    private CoordSystemInfo _selectedCoordSystemInfo;
    
    //Property <SelectedObject>
    private object _selectedObject;
    
    //Property <CategoryCoordinateSystems>
    private static CoordSystemCategoryCollection _coordSystems;
    
    //Constructor of CoordSysPickerViewModel
    public CoordSysPickerViewModel()
    {
      // Loading happens here, so once the constructor returns the tree is complete or an error has
      // been shown.
      LoadSpatialReferences();
    }

    //<CommandName>
    public ICommand AddToFavoritesCommand
    {
      get
      {
        // Each read of a command property creates a new command bound to this view model.
        return new AddToFavoritesCommand(this);
      }
    }

    public ICommand DeleteFavoritesCommand
    {
      get
      {
        return new DeleteFavoritesCommand(this);
      }
    }

    public ICommand SearchCommand
    {
      get
      {
        return new SearchCommand(this);
      }
    }

    public ICommand ResetCommand
    {
      get
      {
        return new ResetCommand(this);
      }
    }
    //</CommandName>

    #region categories
    string favorites = MELVOLIN.UI.Resources.CoordSystemResources.Favorites;
    /// <summary>
    /// These localized names are also the keys matched against the category part of each resource
    /// line in LoadSpatialReferences.
    /// </summary>
    string projCategory = MELVOLIN.UI.Resources.CoordSystemResources.Projected;
    string geogrCategory = MELVOLIN.UI.Resources.CoordSystemResources.Geographic;
    #endregion   

    #region properties
    //Property SearchText (is bound to the text box in the UI where the user can search until coordinate systems)
    private string _searchText = "";
    public string SearchText
    {
      get { return _searchText; }
      set
      {
        _searchText = value;
        OnPropertyChanged("SearchText");
      }
    }
    //Property SearchText

    //Property <SelectedObject>
    public object SelectedObject
    {
      get { return _selectedObject; }
      set
      {
        _selectedObject = value;
        // Selecting a region or category leaves SelectedCoordSystemInfo null, so the dialog's OK
        // then returns nothing.
        _selectedCoordSystemInfo = _selectedObject as CoordSystemInfo;
        if (_selectedObject == null)
        {
          return;
        }
        // A null property name tells listeners that every property may have changed. For a
        // coordinate system, a second, named notification follows.
        OnPropertyChanged();
        if (_selectedObject is CoordSystemInfo)
        {
          OnPropertyChanged("SelectedObject");
        }

      }
    }

    #endregion

    //Method <ExpandFavorites>
    public void ExpandFavorites()
    {
      // Favourites are at index 0 because LoadSpatialReferences adds that category first.
      CategoryCoordinateSystems[0].IsExpanded = true;
    }
    //</ExpandFavorites>

    //Method <Proofmatch>
    private Matches Proofmatch(CoordSystemInfo info, string text)
    {
      // Digit-only text is compared with the WKID first: for WKID 4326, "4326" is exact and "32"
      // is partial. Otherwise the display name is compared case-insensitively. Empty text matches
      // every entry partially, since IndexOf of an empty string returns 0.
      if (Regex.IsMatch(text, "^\\d+$"))
      {
        //match      
        if (string.Equals(info.Wkid.ToString().Trim(), text.Trim(), StringComparison.Ordinal))
        {
          return Matches.exactmatch;
        }
        if (info.Wkid.ToString().IndexOf(text) >= 0)
        {
          return Matches.partialmacht;
        }
      }
      if (string.Equals(info.Displayname, text, StringComparison.CurrentCultureIgnoreCase))
      {
        return Matches.exactmatch;
      }
      if (info.Displayname.ToUpper().IndexOf(text.ToUpper()) >= 0)
      {
        return Matches.partialmacht;
      }
      return Matches.nomatch;
    }
    //</Proofmatch>

    //Method <IsEmpty>
    private bool IsEmpty(ICoordSytemCollection csCollection)
    {
      // Only direct children are checked, so a category counts as empty when all its regions and
      // direct entries are hidden.
      for (int i = 0; i < csCollection.CoordSystems.Count; i++)
      {
        if (csCollection.CoordSystems[i].IsVisible)
        {
          return false;
        }
      }
      return true;
    }
    //</IsEmpty>

    //Method <HideEmptyCoordSystems>
    public void HideEmptyCoordSystems()
    {
      // Regions are hidden first so that the category pass below sees them as hidden. Reversing
      // the two loops would leave visible a category whose regions had just been emptied.
      foreach (CoordSystemCategory cat in CategoryCoordinateSystems)
      {
        foreach (ICoordSystem s in cat.CoordSystems)
        {
          if (s is CoordSystemRegion)
          {
            if (IsEmpty(s as ICoordSytemCollection))
            {
              s.IsVisible = false;
              s.IsExpanded = false;
            }
          }
        }
      }
      foreach (CoordSystemCategory cat in CategoryCoordinateSystems)
      {
        if (IsEmpty(cat))
        {
          cat.IsVisible = false;
          cat.IsExpanded = false;
        }
      }
    }
    //</HideEmptyCoordSystems>

    //Method <Reset>
    public void Reset()
    {
      // Restores the full tree: every category, region and entry becomes visible and collapsed.
      foreach (CoordSystemCategory cat in CategoryCoordinateSystems)
      {
        cat.IsVisible = true;
        cat.IsExpanded = false;
        foreach (ICoordSystem s in cat.CoordSystems)
        {
          if (s is CoordSystemInfo)
          {
            s.IsExpanded = false;
            s.IsVisible = true;
          }
          else if (s is CoordSystemRegion)
          {
            s.IsExpanded = false;
            s.IsVisible = true;
            foreach (ICoordSystem info in (s as CoordSystemRegion).CoordSystems)
            {
              info.IsExpanded = false;
              info.IsVisible = true;
            }
          }
        }
      }
    }
    //</Reset>

    //Method <CallapseAll>
    public void CallapseAll()
    {
      // Hides categories, their direct entries and the entries inside regions, but leaves the
      // regions' own flags alone. Filter then shows the path to the hit again and hides sibling
      // regions itself.
      foreach (CoordSystemCategory cat in CategoryCoordinateSystems)
      {
        cat.IsVisible = false;
        cat.IsExpanded = false;
        foreach (ICoordSystem s in cat.CoordSystems)
        {
          if (s is CoordSystemInfo)
          {
            s.IsExpanded = false;
            s.IsVisible = false;
          }
          else if (s is CoordSystemRegion)
          {
            foreach (var child in (s as CoordSystemRegion).CoordSystems)
            {
              child.IsExpanded = false;
              child.IsVisible = false;
            }
          }
        }
      }
    }
    //</CallapseAll>

    //Method <Filter>
    public void Filter(string Text)
    {
      try
      {
        // Reset runs first so that items hidden by an earlier search do not stay hidden.
        Reset();
        int searchedWkid = 0;
        int.TryParse(Text, out searchedWkid);
        bool exactmatch = false;
        FilteredCoordSystems = new List<CoordSystemBase>();
        // Go through every coordinate systems
        foreach (CoordSystemCategory cat in CategoryCoordinateSystems)
        {
          if (exactmatch)
          {
            break;
          }
          foreach (CoordSystemBase csBase in cat.CoordSystems)
          {
            if (exactmatch) { break; }
            // Entries directly under a category are the favourites. Geographic and projected
            // entries sit one level down, inside regions.
            if (csBase is CoordSystemInfo)
            {
              var match = Proofmatch(csBase as CoordSystemInfo, Text);
              // An exact match replaces everything collected so far and ends the search.
              if (match == Matches.exactmatch)
              {
                // You found a exact match
                FilteredCoordSystems.Clear();
                FilteredCoordSystems.Add(csBase);
                csBase.IsVisible = true;
                exactmatch = true;
              }
              else if (match == Matches.partialmacht)
              {
                FilteredCoordSystems.Add(csBase);
                csBase.IsVisible = true;

              }
              else
              {
                csBase.IsVisible = false;
              }
            }
            else if (csBase is CoordSystemRegion)
            {
              var reg = csBase as CoordSystemRegion;
              foreach (CoordSystemBase child in reg.CoordSystems)
              {
                // Region children are all created as CoordSystemInfo in LoadSpatialReferences.
                var match = Proofmatch(child as CoordSystemInfo, Text);
                if (match == Matches.exactmatch)
                {
                  FilteredCoordSystems.Clear();
                  FilteredCoordSystems.Add(child);
                  child.IsVisible = true;
                  exactmatch = true;
                  // This break only leaves the region loop; the exactmatch checks in the outer
                  // loops end the rest of the search.
                  break;
                }
                else if (match == Matches.partialmacht)
                {
                  FilteredCoordSystems.Add(child);
                  child.IsVisible = true;
                }
                else
                {
                  child.IsVisible = false;
                }
              }
            }
          }
        }
        // With one hit, exact or the only partial one, everything is hidden and then the path from
        // the hit up to its category is shown and expanded. An exact WKID search thus shows just
        // that entry under its region and category.
        if (FilteredCoordSystems.Count == 1)
        {
          CallapseAll();
          CoordSystemBase parentFilter = FilteredCoordSystems[0];
          
          while (parentFilter != null)
          {
            parentFilter.IsExpanded = true;
            parentFilter.IsVisible = true;
            
            parentFilter = parentFilter.ParentCoordSystem as CoordSystemBase;
          }
          CoordSystemBase parent = FilteredCoordSystems[0].ParentCoordSystem as CoordSystemBase;
          // For a region entry the grandparent is the category. For a favourite the parent is
          // already the category and the grandparent is null, so the fallback applies.
          CoordSystemCategory cat = FilteredCoordSystems[0].ParentCoordSystem.ParentCoordSystem as CoordSystemCategory;
          if (cat == null)
          {
            cat = FilteredCoordSystems[0].ParentCoordSystem as CoordSystemCategory;
          }
          // Sibling entries and sibling regions are hidden only for region hits. For a favourite,
          // CallapseAll has already hidden the others.
          if (parent is CoordSystemRegion)
          {
            for (int i = 0; i < (parent as CoordSystemRegion).CoordSystems.Count; i++)
            {
              if (!((parent as CoordSystemRegion).CoordSystems[i].Equals(FilteredCoordSystems[0])))
              {
                (parent as CoordSystemRegion).CoordSystems[i].IsVisible = false;
              }
            }
            foreach (var csystem in cat.CoordSystems)
            {
              if (!csystem.Equals(parent))
              {
                csystem.IsVisible = false;
              }
            }
          }
          FilteredCoordSystems[0].IsSelected = true;
        }
        else
        {
          // With no hit or several, the matches stay visible, and regions and categories left
          // without a visible child are hidden.
          HideEmptyCoordSystems();
        }
      }
      catch (System.Exception ex)
      {
        ShowError(ex);
      }
    }
    //</Filter>

    //Method <ShowError>
    private static void ShowError(System.Exception ex)
    {
      // Kept out of Filter and LoadSpatialReferences, so that they load no WPF type.
      MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
    }
    //</ShowError>

    //Properties of CoordSysPickerViewModel
    
    //<SelectedCoordSystemInfo>
    public CoordSystemInfo SelectedCoordSystemInfo
    {
      // Read-only; it changes only through the SelectedObject setter.
      get { return _selectedCoordSystemInfo; }
    }
    //</SelectedCoordSystemInfo>

    //Property <CategoryCoordinateSystems>
    public ObservableCollection<CoordSystemCategory> CategoryCoordinateSystems
    {
      get
      {
        // The tree lives in a static field, so every instance returns the most recently loaded
        // one.
        return _coordSystems;
      }
    }
    //<CategoryCoordinateSystems>

    public void NotifyPropertyChanged(string info)
    {
      // Public so that code outside this class can raise change notifications on this view model.
      OnPropertyChanged(info);
    }

    //Method <LoadSpatialReferences>
    private void LoadSpatialReferences()
    {
      // Maps each category name to its regions, keyed by region path. After the loop these regions
      // become the children of the geographic and projected categories.
      Dictionary<string, Dictionary<string, CoordSystemBase>> regionsByCategory = new Dictionary<string, Dictionary<string, CoordSystemBase>>();
      
      
      try
      {
        CoordSystemRegion region = null;
        _coordSystems = new CoordSystemCategoryCollection();
        _coordSystems.Add(new CoordSystemCategory(parentCoordSystem: null, category: favorites)
        {
          CoordSystems = new ObservableCollection<ICoordSystem>(FavoritesClass.ReadFavorites().ToList())
        });
        // Favourites get their category as parent so that Filter's walk up the parents reaches it.
        for (int i = 0; i < _coordSystems[0].CoordSystems.Count; i++)
        {
          _coordSystems[0].CoordSystems[i].ParentCoordSystem = _coordSystems[0];
        }
        _coordSystems.Add(new CoordSystemCategory(null, geogrCategory));
        _coordSystems.Add(new CoordSystemCategory(null, projCategory));
              
        PossibleCoordinateSystems pcs = new PossibleCoordinateSystems();
        pcs.ReadCoordsystems();
        regionsByCategory.Clear();
        regionsByCategory.Add(projCategory, new Dictionary<string, CoordSystemBase>());
        regionsByCategory.Add(geogrCategory, new Dictionary<string, CoordSystemBase>());

        for (int i = 0; i < pcs.Systems.Count; i++)
        {
          // Lines are "Category/Region/.../Name|second|code|wkt". The category must equal one of
          // the two localized names. Otherwise the lookup throws, loading stops before
          // categories 1 and 2 are filled and the error is shown.
          var fields = pcs.Systems[i].Split(new char[] { '|' });
          var pathParts = fields[0].Split(new char[] { '/' });

          string category = pathParts[0];
          string regionKey = "";
          string separator = "";
          // The middle path parts form the region key: "Cat/A/B/Name|x|..." gives region "A, B",
          // display name "Name" and full name "Name (x)". A path with only a category and a name
          // files the entry under a region whose key has no text.
          for (int ii = 1; ii < pathParts.Length - 1; ii++)
          {
            regionKey += separator + pathParts[ii];
            separator = ", ";
          }
          string completeName = string.Format("{0} ({1})", pathParts[pathParts.Length - 1], fields[1]);
          string displayname = pathParts[pathParts.Length - 1];
          // A non-numeric code throws and ends loading, just like an unknown category.
          var wkid = int.Parse(fields[2]);
          string wkt = fields[3];

          // The first line naming a region creates it under its category; later lines reuse it.
          if (!regionsByCategory[category].ContainsKey(regionKey))
          {
                
            region = new CoordSystemRegion(_coordSystems.Get(category), regionKey);
            region.CoordSystems =
            new ObservableCollection<ICoordSystem>();
            region.Name = regionKey;
            regionsByCategory[category].Add(regionKey, region);
          }
          else
          {
            region = (CoordSystemRegion)regionsByCategory[category][regionKey];
          }


          var info = new CoordSystemInfo(region, completeName)
          {
            Category = category,
            Name = completeName,
            Displayname = displayname,
            Wkid = wkid,
            Wkt = wkt
          };
          info.ParentCoordSystem = region;
          region.CoordSystems.Add(info);

          // The last field loses its first eight characters and its final one. The searches below
          // use the first occurrence of each keyword, and a missing keyword makes Substring throw.
          var wktInput = fields[fields.Length - 1].Substring(8, (fields[fields.Length - 1].Length - 9));

          //Datumm
          var start = wktInput.IndexOf(datum) + datum.Length + 1;
          var end = wktInput.IndexOf(spheroid) - 1;
          string datumString = wktInput.Substring(start, end - start);
          datumString = datumString.Replace("''", "");
          info.Datum = datumString;

          //Spheroid
          start = wktInput.IndexOf(spheroid) + spheroid.Length + 1;
          // The spheroid span stops three characters before "PRIMEM" and is then cut at its first
          // comma, keeping only the name.
          end = wktInput.IndexOf(primem) - 3;
          string spheroidString = wktInput.Substring(start, end - start);
          spheroidString = spheroidString.Replace("''", "");
          spheroidString = spheroidString.Substring(0, spheroidString.IndexOf(","));
          info.Speroid = spheroidString;

          //PRIMEM
          start = wktInput.IndexOf(primem) + primem.Length + 1;
          // The prime meridian span stops two characters before "UNIT" and keeps only the text
          // after its first comma, so "''G'',0.0" yields "0.0".
          end = wktInput.IndexOf(unit) - 2;
          string PRIMEMString = wktInput.Substring(start, end - start);
          PRIMEMString = PRIMEMString.Replace("''", "");
          PRIMEMString = PRIMEMString.Substring(PRIMEMString.IndexOf(",") + 1);
          info.Primem = PRIMEMString;

          //UNIT
          start = wktInput.IndexOf(unit) + unit.Length + 1;
          end = wktInput.IndexOf("]", start);
          string UNITString = wktInput.Substring(start, end - start);
          UNITString = UNITString.Replace("''", "");
          // Only the unit name is kept, cut at its first comma.
          UNITString = UNITString.Substring(0, UNITString.IndexOf(","));
          info.Unit = UNITString;
        }
        _coordSystems[1].CoordSystems =
          new ObservableCollection<ICoordSystem>(regionsByCategory[geogrCategory].Values.ToList());
        _coordSystems[2].CoordSystems = 
          new ObservableCollection<ICoordSystem>(regionsByCategory[projCategory].Values.ToList());
      }
      catch (System.Exception ex)
      {
        ShowError(ex);
      }

    }
    //</LoadSpatialReferences>

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName = null)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private enum Matches
    {
      nomatch,
      partialmacht,
      exactmatch
    }

  }
}
