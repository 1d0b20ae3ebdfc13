/*
 * Wraps a newly created File Geodatabase table for bulk insert. CreateRowBuffer switches the table
 * into load-only mode, takes the write lock and makes the single row object that InsertRow later
 * inserts, so CreateRowBuffer must be called before InsertRow. Dispose undoes load mode and the
 * lock if they were set, then closes the table.
 */
using System.Collections.Generic;
using Esri.FileGDB;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
	public class MelvolinNativeTable : IFeatureClass
	{
		private Table _table;
        private Row _row;
        private bool _isLoading;

		readonly string _workspaceConnectionString;
		readonly string _tableName;
		readonly IList<FieldDef> _fieldDefinitions;

		public MelvolinNativeTable(Table table, string workspaceConnectionString, string tableName, IList<FieldDef> fieldDefinitions)
		{
			_table = table;
			_workspaceConnectionString = workspaceConnectionString;
			_tableName = tableName;
			_fieldDefinitions = fieldDefinitions;
			// Index 0 matches the OBJECTID field that the workspace puts first when the caller
			// gives no OID field; the shape index stays -1.
			OidFieldIndex = 0;
			ShapeFieldIndex = -1;
		}

		public void Dispose()
		{
			if (_table != null)
			{
                if (_isLoading)
                {
                    _table.LoadOnlyMode(false);
                    _table.FreeWriteLock();
                    _isLoading = false;
                }
                _table.Close();
				_table.Dispose();
                _table = null;
			}
		}

		public string WorkspaceConnectionString => _workspaceConnectionString;

		public string TableName => _tableName;

		public IRowBuffer CreateRowBuffer()
		{
            _table.LoadOnlyMode(true);
            _table.SetWriteLock();
            _isLoading = true;
            _row = _table.CreateRowObject();
            return new MelvolinNativeRowBuffer(_row, _fieldDefinitions);
		}

        public int OidFieldIndex { get; set; }

        public int ShapeFieldIndex { get; set; }

		public void InsertRow()
		{
            _table.Insert(_row);
		}
	}
}
