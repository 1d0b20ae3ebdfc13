/*
 * Iterates the records of a data file loaded into an InfoZoom table. The constructor creates the
 * table on the UI thread; the file is loaded lazily on the first MoveNext, which also builds
 * FieldMap from the table's leaf attributes. GetValue and GetPoint then read the current record
 * through FieldMap, and Close deletes the file. The order is therefore construct, optionally set
 * FieldIndices and the X/Y field names, MoveNext, read values, Close.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using MELVOLIN.Contracts;
using InfoZoomTable;

using Application = System.Windows.Application;
using MessageBox = ArcGIS.Desktop.Framework.Dialogs.MessageBox;
using MELVOLIN.WPF.UI.ViewModel;
using ArcGIS.Desktop.Framework.Threading.Tasks;

namespace MELVOLIN.WPF.UI.Model;

internal class FileBasedRecord : ISimpleRecordIterator, IMelvolinRecord
{
    private ITable _table;
    private readonly string _fileName;
    private IRecordIterator _iterator;
    private int _recordCount;
    private int _recordIndex;

    private IRecord? _record;

    /// <summary>
    /// Keyed by the name given in FieldIndices for that attribute position, otherwise by the
    /// attribute's own name; null until the first MoveNext.
    /// </summary>
    internal IDictionary<string, IAttribute> FieldMap;

    internal FileBasedRecord(string fileName)
    {
        _fileName = fileName;
        // When called from an ArcGIS QueuedTask worker, table creation is marshalled to the UI
        // dispatcher; Invoke blocks until it finishes, so _table is set once the constructor
        // returns.
        if (QueuedTask.OnWorker)
        {
            Application.Current.Dispatcher.Invoke(()=> { CreateInfoZoomTable(); });
        }
        else
        {
            CreateInfoZoomTable();
        }
    }
    internal void CreateInfoZoomTable()
    {
        Interop.Table2COM.IManager manager = new Interop.Table2COM.ManagerClass();
        // The license string comes from the fixed current InfoZoom version.
        _table = manager.CreateNew(LicenseManager.GetLicenseString(LicenseManager.GetCurrentVersion()));
        ViewModel.MelvolinUserControlViewModel.SetLanguageForTable(LocalizableTable.CreateInfoZoomTableInstance(_table));
    }

    /// <summary>
    /// Maps a zero-based position in the leaf-attribute order to the FieldMap key for that
    /// attribute; it must be set before the first MoveNext to take effect.
    /// </summary>
    internal IDictionary<int, string> FieldIndices { get; set; }
    internal string XFieldName { get; set; }
    internal string YFieldName { get; set; }

    public object? GetValue(string fieldName)
    {
        if (_record is null)
        {
            throw new InvalidOperationException("The iterator is out of range!");
        }
 
        // An unknown field name throws KeyNotFoundException from the dictionary.
        return _record.get_Value(FieldMap[fieldName]); 
    }

    public void GetPoint(out double x, out double y)
    {
        if (_record is null)
        {
            throw new InvalidOperationException("The iterator is out of range!");
        }

        x = double.NaN;
        y = double.NaN;

        // If either field name is missing the point stays NaN, NaN; a non-null value that is not a
        // boxed double throws InvalidCastException when unboxed.
        if (string.IsNullOrEmpty(XFieldName) || string.IsNullOrEmpty(YFieldName))
        {
            return;
        }

        object? xObject = _record.get_Value(FieldMap[XFieldName]);
        if (null != xObject) { x = (double)xObject; }


        object? yObject = _record.get_Value(FieldMap[YFieldName]);
        if (null != yObject) { y = (double)yObject; }
    }

    public bool MoveNext()
    {
        // The first call loads the file and prepares the field map and record iterator.
        if (_iterator is null)
        {
            _table.LoadFile(_fileName, true, false, false, false);

            IAttributeIterator attributeIterator = _table.GetAllLeafAttributes();
            // With no attributes the method returns false and _iterator stays null, so each later
            // call tries the load again.
            if(false == attributeIterator.Start())
            {
                return false;
            }

            int count = attributeIterator.Count;
            FieldMap = new Dictionary<string, IAttribute>(count);

            IAttributeBase attributeBase;
            // The loop ends at the reported count or at the first null from the iterator; a
            // duplicate key makes FieldMap.Add throw ArgumentException.
            for (int i = 0; i < count && null != (attributeBase = attributeIterator.MoveNext()); ++i)
            {
                if (attributeBase is IAttribute attribute)
                {
                    if (FieldIndices != null && FieldIndices.TryGetValue(i, out var fieldName))
                    {
                        // Example: FieldIndices {0: "ID"} stores the first leaf attribute under
                        // "ID" rather than its own name.
                        FieldMap.Add(fieldName, attribute);
                        continue;
                    }

                    FieldMap.Add(attribute.Name, attribute);
                }
            }

            _iterator = _table.GetAllRecords();

            if (false == _iterator.Start())
            {
                return false;
            }

            _recordCount = _iterator.Count;
        }

     
        // _recordIndex counts the records already returned; once it reaches the count, the current
        // record is cleared so GetValue and GetPoint throw.
        if (_recordCount <= _recordIndex)
        {
            _record = null;
            return false;
        }

        _record = _iterator.MoveNext();
        ++_recordIndex;

        return null != _record;
    }

    public void Close()
    {
        try
        {
            // Failures such as a missing or locked file are swallowed, so Close itself does not
            // throw.
            File.Delete(_fileName);
        }
        catch (Exception)
        {
        }
    }
}
