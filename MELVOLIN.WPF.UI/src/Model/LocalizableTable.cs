/*
 * Wraps a table from either the AxTable or the InfoZoomTable library, so the language can be set
 * the same way on both. Each factory fills exactly one of the two fields and leaves the other
 * null; SetLanguage forwards to whichever is present.
 */
using AxTable;
using InfoZoomTable;

namespace MELVOLIN.WPF.UI.Model;

internal class LocalizableTable
{
    private AxTable.ITable _axTable;
    private InfoZoomTable.ITable _infoZoomTable;

    private LocalizableTable(AxTable.ITable axTable, InfoZoomTable.ITable infoZoomTable)
    {
        _axTable = axTable;
        _infoZoomTable = infoZoomTable;
    }

    internal static LocalizableTable CreateAxTableInstance(AxTable.ITable table)
    {
        return new LocalizableTable(table, null);
    }


    internal static LocalizableTable CreateInfoZoomTableInstance(InfoZoomTable.ITable table)
    {
        return new LocalizableTable(null, table);
    }

    /// <summary>
    /// Both null checks run independently, so a wrapper built by either factory forwards to its
    /// single table.
    /// </summary>
    internal void SetLanguage(int languageId, string path)
    {
        if (_axTable != null)
        {
            _axTable.SetLanguage(languageId, path, true);
        }

        if (_infoZoomTable != null)
        {
            _infoZoomTable.SetLanguage(languageId, path, true);
        }
    }
}
