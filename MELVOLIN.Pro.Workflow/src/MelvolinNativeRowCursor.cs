/*
 * Reads every row of one File Geodatabase table. The constructor opens the geodatabase, then the
 * table, then a search over all fields with a where clause that matches every row; MoveNext and
 * Current walk that search. Current repoints one shared MelvolinNativeRow at the enumerator's row,
 * so values must be read before the next move. Dispose releases the search, the table and the
 * geodatabase in reverse order of opening.
 */
using System;
using System.Collections.Generic;
using Esri.FileGDB;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
	public class MelvolinNativeRowCursor : IRowCursor
	{
		private readonly string _geodatabasePath;
		private readonly string _tablePath;
		private readonly Geodatabase _geodatabase;
		private readonly Table _table;
		private readonly RowCollection _rowCollection;
		
		private readonly IEnumerator<Row> _rows;
		
		private readonly MelvolinNativeRow _row;

        // Create a native row cursor with all rows.
        public MelvolinNativeRowCursor(string geodatabasePath, string tablePath)
		{
			_geodatabasePath = geodatabasePath;
			_tablePath = tablePath;
			try
			{
				_geodatabase = Geodatabase.Open(geodatabasePath);
				_table = _geodatabase.OpenTable(tablePath);
				_rowCollection = _table.Search("*", "1=1", RowInstance.Unique);
				_rows = _rowCollection.GetEnumerator();
				_row = new MelvolinNativeRow();
			}
			catch
			{
				// If opening fails partway, whatever was already opened is released before the
				// exception is rethrown.
				if (_rowCollection != null) _rowCollection.Dispose();
				if (_table != null) _table.Dispose();
				if (_geodatabase != null) _geodatabase.Dispose();
				throw;
			}
		}

		public void Dispose()
		{
            _rowCollection.Dispose();
			_table.Dispose();
			_geodatabase.Dispose();
		}

		public int FindField(string fieldName)
		{
            var fieldInfo = _table.FieldInformation;
            // Field names are matched without regard to case; -1 means no field has that name.
            for(int i = 0; i < fieldInfo.Count; i++)
            {
                // String.Compare(strA, strB, ignoreCase)
                if (String.Compare(fieldName, fieldInfo.GetFieldName(i), true) == 0)
                {
                    return i;
                }
            }

            return -1;
		}

		public bool MoveNext()
		{
			return _rows.MoveNext();
		}

		public IRow Current
		{
			get
			{
                _row.Row = _rows.Current;
                return _row;
			}
		}
	}
}
