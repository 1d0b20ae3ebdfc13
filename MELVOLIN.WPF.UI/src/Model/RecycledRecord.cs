/*
 * Iterates the rows of a two-dimensional array already in memory. The first dimension is the row
 * and FieldMap turns a field name into a column index. The index starts at -1, so the first
 * MoveNext selects row 0; Close has nothing to release.
 */
using System;
using System.Collections.Generic;
using MELVOLIN.Contracts;

namespace MELVOLIN.WPF.UI.Model;

internal class RecycledRecord : ISimpleRecordIterator, IMelvolinRecord
{
    private readonly Array _records;
    private readonly int _recordCount;
    private int _recordIndex;

    internal IDictionary<string, int> FieldMap;

    /// <summary>
    /// The array is a reference type, so the iterator reads the caller's array, not a copy.
    /// </summary>
    internal RecycledRecord(ref Array records)
    {
        _records = records;
        // Example: a 3-row array makes MoveNext return true for rows 0, 1 and 2 and false once the
        // index reaches 3.
        _recordCount = records.GetLength(0);
        _recordIndex = -1; //< first call of MoveNext shall set record index to zero.
    }

    internal string XFieldName { get; set; }
    internal string YFieldName { get; set; }

    public bool MoveNext()
    {
        ++_recordIndex;
        return _recordIndex < _recordCount;
    }

    public object? GetValue(string fieldName)
    {
        // Only the before-first state is caught; after MoveNext has returned false the index is
        // past the last row and Array.GetValue throws IndexOutOfRangeException.
        if (-1 == _recordIndex)
        {
            throw new InvalidOperationException("The iterator is out of range!");
        }

        return _records.GetValue(_recordIndex, FieldMap[fieldName]);
    }

    public void GetPoint(out double x, out double y)
    {
        if (-1 == _recordIndex)
        {
            throw new InvalidOperationException("The iterator is out of range!");
        }

        x = double.NaN;
        y = double.NaN;

        if (string.IsNullOrEmpty(XFieldName) || string.IsNullOrEmpty(YFieldName))
        {
            return;
        }

        object? xObject = _records.GetValue(_recordIndex, FieldMap[XFieldName]);
        // A non-null value that is not a boxed double throws InvalidCastException.
        if (null != xObject) { x = (double)xObject; }


        object? yObject = _records.GetValue(_recordIndex, FieldMap[YFieldName]);
        if (null != yObject) { y = (double)yObject; }
    }

    public void Close()
    {
        return;
    }
}
