/*
 * Event data carrying one table export result, set in the constructor and exposed read-only.
 */
using System;
using MELVOLIN.Pro.Workflow;

namespace MELVOLIN.WPF.UI.Model;

public class TableExportedEventArgs : EventArgs
{
    private readonly MelvolinTableExportResult _exportResult;

    public TableExportedEventArgs(MelvolinTableExportResult exportResult)
    {
        _exportResult = exportResult;
    }

    public MelvolinTableExportResult ExportResult
    {
        get { return _exportResult; }
    }
}
