/*
 * Builds the path of the "MELVOLIN_Workspace.gdb" workspace: beside the project's default
 * geodatabase when that is an existing directory ending in .gdb, otherwise in the user's temp
 * folder.
 */
using System;
using System.IO;
using ArcGIS.Desktop.Core;

namespace MELVOLIN.WPF.UI.Model;

internal static class GeodatabaseEnvironment
{
    internal static string GetDefaultGeodatabasePath()
    {
        string geodatabasePath = Project.Current.DefaultGeodatabasePath;
        // The extension check ignores case, so ".GDB" also qualifies.
        bool geodatabaseExists =
            Directory.Exists(geodatabasePath)
            && 0 == string.Compare(
                ".gdb", Path.GetExtension(geodatabasePath), StringComparison.OrdinalIgnoreCase);

        if (geodatabaseExists)
        {
            // For "C:\p\Default.gdb" this returns "C:\p\MELVOLIN_Workspace.gdb".
            return Path.Combine(Directory.GetParent(geodatabasePath).FullName, "MELVOLIN_Workspace.gdb");
        }

        return Path.Combine(Path.GetTempPath(), "MELVOLIN_Workspace.gdb");
    }
}
