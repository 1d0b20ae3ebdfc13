/*
 * Loads every line of an embedded coordinate-system list into Systems. The German resource is used
 * when the current UI culture is German by LCID or by the two-letter code "de"; otherwise the
 * default resource is used.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace MELVOLIN.UI
{
  public class PossibleCoordinateSystems
  {
    private bool IsGerman(CultureInfo cultureInfo)
    {
      int[] germanLCIDs = { 1031, 3079, 5127, 4103, 2055 };
      foreach (int lcid in germanLCIDs)
        if (lcid == cultureInfo.LCID)
          return true;

      return string.Compare("de", cultureInfo.TwoLetterISOLanguageName, System.StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// Each call to ReadCoordsystems appends to this list, so calling it twice on one instance
    /// duplicates every line.
    /// </summary>
    internal List<string> Systems = new List<string>();
    public void ReadCoordsystems()
    {
      var assembly = System.Reflection.Assembly.GetExecutingAssembly();
      
      
      string file;
      string file_german = "MELVOLIN.UI.Resources.coordsystemsde.txt";
      string file_default = "MELVOLIN.UI.Resources.coordsystems.txt";
      if (IsGerman(System.Globalization.CultureInfo.CurrentUICulture))
      {
        file = file_german;
      }
      else
      {
        file = file_default;
      }
      using (var stream = assembly.GetManifestResourceStream(file))
      using (var reader = new StreamReader(stream))
      {
        while (!reader.EndOfStream)
        {
          Systems.Add(reader.ReadLine());
        }
      }
    }
  }
}
