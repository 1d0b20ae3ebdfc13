/*
 * Wraps an ArcGIS Pro table for inserting new rows. CreateRowBuffer makes one row buffer, fills a
 * cache of each field's index and type, and returns a MelvolinRowBuffer that shares that buffer
 * and cache. InsertRow then creates a row from the same buffer, so the values set through the
 * returned buffer are what gets inserted, and CreateRowBuffer must be called first. The OID and
 * shape indexes start at 0 and -1 and are overwritten when the cache is filled.
 */
using System.Collections.Generic;
using ArcGIS.Core.Data;
using MELVOLIN.Contracts;
using FieldType = ArcGIS.Core.Data.FieldType;

namespace MELVOLIN.Pro.Workflow
{
    public class MelvolinTable : IFeatureClass
    {
        private Table _table;
        private RowBuffer _rowBuffer;
        private readonly string _tableName;

        private IDictionary<string, MelvolinTableFieldDescription> _fieldTypes;

        public MelvolinTable(Table table, string tableName)
        {
            _table = table;
            _tableName = tableName;
            OidFieldIndex = 0;
            ShapeFieldIndex = -1;
        }

        /// <summary>
        /// The field work runs inside QueuedTask.Run, which runs it on ArcGIS Pro's main CIM
        /// thread. The dictionary is replaced on each call.
        /// </summary>
        private async void CreateFieldIndex()
        {
            _fieldTypes = new Dictionary<string, MelvolinTableFieldDescription>();
            await ArcGIS.Desktop.Framework.Threading.Tasks.QueuedTask.Run(() =>
            {
                var tableDef = _table.GetDefinition();
                var fieldList = tableDef.GetFields();
                foreach (var field in fieldList)
                {
                    var fieldName = field.Name;
                    var fieldType = field.FieldType;
                    var fieldIndex = tableDef.FindField(fieldName);

                    // If there are several OID or geometry fields, the last one found sets the
                    // index.
                    if (fieldType == FieldType.OID)
                    {
                        OidFieldIndex = fieldIndex;
                    }

                    if (fieldType == FieldType.Geometry)
                    {
                        ShapeFieldIndex = fieldIndex;
                    }

                    _fieldTypes.Add(fieldName, new MelvolinTableFieldDescription { FieldIdx = fieldIndex, FieldType = fieldType });
                }
            });
        }

        public string WorkspaceConnectionString
        {
            get
            {
                // The datastore is opened only to read its connection string and is disposed on
                // return.
                using (var datastore = _table.GetDatastore())
                {
                    return datastore.GetConnectionString();
                }
            }
        }

        public string TableName => _table.GetName();

        public IRowBuffer CreateRowBuffer()
        {
            _rowBuffer = _table.CreateRowBuffer();

            // create cache of fields types and field Idxs
            CreateFieldIndex();
            
            return new MelvolinRowBuffer(_rowBuffer, _fieldTypes, ShapeFieldIndex);
        }

        public int OidFieldIndex { get; set; }

        public int ShapeFieldIndex { get; set; }

        public void InsertRow()
        {
            // The row returned by CreateRow is disposed at once by the using block, while the
            // buffer stays open for the next row.
            using (var row = _table.CreateRow(_rowBuffer))
            {
            }
        }

        public void Dispose()
        {
            if (_table != null)
            {
                _table.Dispose();
                _table = null;
            }
        }
    }
}
