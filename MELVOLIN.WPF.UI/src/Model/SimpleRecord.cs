/*
 * Provides two record iterators. EmptyRecordIterator has no records, so MoveNext returns false and
 * every accessor throws. SimpleRecord steps through an AxTable record iterator until the count
 * captured at construction is reached, reads values through FieldMap, and takes a point from
 * CoordinateExtractor when one is set, otherwise from the X and Y attributes. A caller calls
 * MoveNext before reading values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AxTable;
using MELVOLIN.Contracts;

namespace MELVOLIN.WPF.UI.Model;

internal class EmptyRecordIterator : ISimpleRecordIterator, IMelvolinRecord
{
    public object? GetValue(string fieldName)
    {
        throw new InvalidOperationException("The iterator is out of range!");
    }

    public MELVOLIN.Contracts.GeometryType GeometryType
    {
        get
        {
            throw new InvalidOperationException("The iterator is out of range!");
        }
    }

    public void GetPoint(out double x, out double y)
    {
        throw new InvalidOperationException("The iterator is out of range!");
    }

    public bool MoveNext()
    {
        return false;
    }

    public void Close()
    {
    }

}

internal class SimpleRecord : ISimpleRecordIterator, IMelvolinRecord
{
    private readonly IRecordIterator _iterator;
    private readonly int _recordCount;
    private int _recordIndex;

    private IRecord? _record;

    internal IDictionary<string, IAttribute>? FieldMap;

    internal SimpleRecord(IRecordIterator iterator)
    {
        _iterator = iterator;
        // The count is read once; records added to the source later are not counted.
        _recordCount = iterator.Count;
    }

    internal IAttribute? XAttribute { get; set; }
    internal IAttribute? YAttribute { get; set; }

    /// <summary>
    /// When set, the point comes from the record's values by attribute name, not from X and Y.
    /// </summary>
    internal ICoordinateExtractor? CoordinateExtractor { get; set; }

    public bool MoveNext()
    {
        // Example: with a count of 2, the first two calls return records, and the third sees 2 <=
        // 2, clears the current record and returns false.
        if (_recordCount <= _recordIndex)
        {
            _record = null;
            return false;
        }

        _record = _iterator.MoveNext();
        ++_recordIndex;
        return _record is not null;
    }

    public object? GetValue(string fieldName)
    {
        if (_record is null)
        {
            throw new InvalidOperationException("The iterator is out of range!");
        }
 
        // A null FieldMap or an unknown field name throws here.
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
        if (CoordinateExtractor is not null)
        {
            // Every mapped attribute's value is gathered by attribute name for the extractor; two
            // attributes with the same name make ToDictionary throw ArgumentException.
            var values = FieldMap.Values.ToDictionary(attribute => attribute.Name, attribute => _record.get_Value(attribute));
            // A null coordinate from the extractor becomes NaN.
            x = CoordinateExtractor.GetX(values) ?? double.NaN;
            y = CoordinateExtractor.GetY(values) ?? double.NaN;
            return;
        }

        // Without both attributes the point stays NaN, NaN.
        if(XAttribute is null || YAttribute is null)
        {
            return;
        }

        object? xObject = _record.get_Value(XAttribute);
        if (null != xObject)
        {
            // A non-null value that is not a boxed double throws InvalidCastException.
            x = (double)xObject;
        }


        object? yObject = _record.get_Value(YAttribute);
        if (null != yObject) { y = (double)yObject; }
    }

    public void Close()
    {
        return; // Nothing to do.
    }
}
