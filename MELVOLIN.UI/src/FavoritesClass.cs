/*
 * Reads and writes the user's favourite coordinate systems as JSON in favorites.txt under the
 * Documents folder. It also builds WKID-only lists from two applications' favourites folders,
 * found under the local and roaming application data folders. Saving clears each item's parent
 * link before serializing. Reading marks every loaded item visible so it shows in the picker tree.
 * When a folders lookup finds no folder, Read yields an empty list.
 */
using System;
using System.Text.Json;
using System.Collections.ObjectModel;
using MELVOLIN.UI.Model;
using System.IO;
using Microsoft.Win32;

namespace MELVOLIN.UI
{
  internal class FavoritesClass
  {
    static string ArcGisProFavortesDirectory
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\ESRI\\ArcGISPro\\Favorites";
      }
    }

    static string ArcMapFavoritesDirectory
    {
      get
      {
        // The version is read under the 32-bit registry redirect key, and only its first two parts
        // are used: "10.8.1" gives the folder "Desktop10.8". Null is returned when the key or
        // value is missing, when the version has fewer than two parts, or when the folder does not
        // exist.
        var realVersion = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\ESRI\\ArcGIS")?.GetValue("RealVersion") as string;
        if (!string.IsNullOrEmpty(realVersion))
        {
          var versionParts = realVersion.Split(".".ToCharArray());
          if (versionParts.Length >= 2)
          {
            var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData)
                             + "\\ESRI\\Desktop" + versionParts[0] + "." + versionParts[1] + "\\ArcMap\\Coordinate Systems";
            if (Directory.Exists(path))
            {
              return path;
            }
          }
        }

        return null;
      }
    }

    static string FavoritesFile
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
+ "\\favorites.txt";
      }
    }

    public static ObservableCollection<CoordSystemInfo> ReadFavorites()
    {
      if (File.Exists(FavoritesFile))
      {
        var content = File.ReadAllText(FavoritesFile);
        var result =  JsonSerializer.Deserialize<ObservableCollection<CoordSystemInfo>>(content);
        
        // Every loaded favourite is made visible, because the picker's search hides entries
        // through IsVisible and a stored false would keep them hidden.
        for (int i = 0; i < result.Count; i++)
        {
          result[i].IsVisible = true;
        }
        return result;
      }

      return new ObservableCollection<CoordSystemInfo>();
    }

    public static ObservableCollection<CoordSystemInfo> ReadArcMapFavorites()
    {
      return Read(ArcMapFavoritesDirectory);
    }

    public static ObservableCollection<CoordSystemInfo> ReadArcGisProFavorites()
    {
      return Read(ArcGisProFavortesDirectory);
    }

    static ObservableCollection<CoordSystemInfo> Read(string path)
    {
      var result = new ObservableCollection<CoordSystemInfo>();
      if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
      {
        foreach (var file in Directory.GetFiles(path))
        {
          // The code is taken from after the last comma, with "]" removed, so "...,4326]" gives
          // 4326. A file with a non-numeric tail is skipped.
          var fields = File.ReadAllText(file).Split(",".ToCharArray());
          if (int.TryParse(fields[fields.Length - 1].Replace("]", ""), out var wkid))
          {
            result.Add(new CoordSystemInfo() { Wkid = wkid });
          }
        }
      }

      return result;
    }

    public static void SaveFavorites(ObservableCollection<ICoordSystem> collection)
    {
      for (int i = 0; i < collection.Count; i++)
      {
        // The parent category holds these same items in its list, so serializing the link would
        // lead back into them. The links stay null on the caller's items after saving.
        collection[i].ParentCoordSystem = null;
      }
      // Written as objects, so each favourite keeps its own properties (WKID, WKT, ...).
      var content = JsonSerializer.Serialize(collection, typeof(System.Collections.Generic.IEnumerable<object>));
      File.WriteAllText(FavoritesFile, content);
    }
  }
}
