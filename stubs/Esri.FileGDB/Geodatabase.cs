// Stand-in for the File Geodatabase API: geodatabases held in memory, keyed by their folder, with
// tables of typed fields, rows, inserts and a search over all rows.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Esri.FileGDB
{
    /// <summary>
    /// Keeps each geodatabase as a table dictionary in a process-wide map keyed by full folder
    /// path, so every Geodatabase opened on one path shares the same tables. Create and Open touch
    /// the disk only to make or check the folder. Table wraps a shared Data holding field
    /// definitions, row arrays and the next object id, and locks it during inserts and searches.
    /// Insert stores a copy of a Row's values and stamps the OID field. Search wraps the stored
    /// arrays themselves in new Rows, so a setter called on a searched row changes the stored row.
    /// Table and field names compare without case.
    /// </summary>
    public class Geodatabase : IDisposable
    {
        private static readonly ConcurrentDictionary<string, Dictionary<string, Table.Data>> Stores =
            new ConcurrentDictionary<string, Dictionary<string, Table.Data>>();

        private readonly Dictionary<string, Table.Data> _tables;

        private Geodatabase(Dictionary<string, Table.Data> tables) => _tables = tables;

        /// <summary>
        /// Makes the folder of a new geodatabase; it fails when the folder exists.
        /// </summary>
        public static Geodatabase Create(string path)
        {
            path = Path.GetFullPath(path);
            if (Directory.Exists(path))
            {
                throw new FileGDBException($"The geodatabase {path} already exists.");
            }

            Directory.CreateDirectory(path);
            return new Geodatabase(Stores[path] = new Dictionary<string, Table.Data>(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Opens the geodatabase in an existing folder; a folder this process has not written
        /// opens empty.
        /// </summary>
        public static Geodatabase Open(string path)
        {
            path = Path.GetFullPath(path);
            if (!Directory.Exists(path))
            {
                throw new FileGDBException($"The geodatabase {path} does not exist.");
            }

            return new Geodatabase(Stores.GetOrAdd(path, _ => new Dictionary<string, Table.Data>(StringComparer.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// The paths ("\Name") of the tables and feature classes in the root, by dataset type
        /// ("Table", "Feature Class"; empty for both). There are no feature datasets.
        /// </summary>
        public string[] GetChildDatasets(string parentPath, string datasetType)
        {
            lock (_tables)
            {
                return parentPath != "\\"
                    ? Array.Empty<string>()
                    : _tables.Values.Where(t => datasetType.Length == 0 || datasetType == t.DatasetType)
                        .Select(t => "\\" + t.Name).ToArray();
            }
        }

        public Table CreateTable(string path, FieldDef[] fieldDefs, string configurationKeyword)
        {
            var name = path.TrimStart('\\');
            var doubled = fieldDefs.GroupBy(f => f.Name, StringComparer.OrdinalIgnoreCase).FirstOrDefault(g => g.Count() > 1);
            lock (_tables)
            {
                if (_tables.ContainsKey(name) || doubled != null)
                {
                    throw new FileGDBException($"The table {name} exists or has the field {doubled?.Key} twice.");
                }

                var data = new Table.Data(name, new FieldInfo(fieldDefs));
                _tables.Add(name, data);
                return new Table(data);
            }
        }

        public Table OpenTable(string path)
        {
            lock (_tables)
            {
                return _tables.TryGetValue(path.TrimStart('\\'), out var data)
                    ? new Table(data)
                    : throw new FileGDBException($"The table {path} does not exist.");
            }
        }

        /// <summary>
        /// Close and Dispose do nothing in this stub, so a geodatabase or table stays usable after
        /// them, unlike the library, which releases it on Close.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class Table : IDisposable
    {
        internal class Data
        {
            internal Data(string name, FieldInfo fieldInfo)
            {
                Name = name;
                FieldInfo = fieldInfo;
            }

            internal string Name { get; }

            internal FieldInfo FieldInfo { get; }

            internal string DatasetType => FieldInfo.IndexOfType(FieldType.FieldTypeGeometry) < 0 ? "Table" : "Feature Class";

            internal List<object[]> Rows { get; } = new List<object[]>();

            internal int NextOid { get; set; } = 1;
        }

        private readonly Data _data;

        internal Table(Data data) => _data = data;

        public FieldInfo FieldInformation => _data.FieldInfo;

        /// <summary>
        /// Load-only mode and the write lock change nothing for a table in memory.
        /// </summary>
        public void LoadOnlyMode(bool loadOnly)
        {
        }

        public void SetWriteLock()
        {
        }

        public void FreeWriteLock()
        {
        }

        public Row CreateRowObject() => new Row(_data.FieldInfo, new object[_data.FieldInfo.Count]);

        /// <summary>
        /// Stores a copy of the row's values under the next object id.
        /// </summary>
        public void Insert(Row row)
        {
            var values = (object[])row.Values.Clone();
            lock (_data)
            {
                var oidIndex = _data.FieldInfo.IndexOfType(FieldType.FieldTypeOID);
                if (oidIndex >= 0)
                {
                    values[oidIndex] = _data.NextOid++;
                }

                _data.Rows.Add(values);
            }
        }

        /// <summary>
        /// Every row with all its fields: the stand-in reads no field list or where clause.
        /// </summary>
        public RowCollection Search(string subfields, string whereClause, RowInstance rowInstance)
        {
            lock (_data)
            {
                return new RowCollection(_data.Rows.Select(values => new Row(_data.FieldInfo, values)).ToList());
            }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }

    public class RowCollection : IEnumerable<Row>, IDisposable
    {
        private readonly List<Row> _rows;

        internal RowCollection(List<Row> rows) => _rows = rows;

        public IEnumerator<Row> GetEnumerator() => _rows.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class FieldInfo
    {
        private readonly FieldDef[] _fields;

        internal FieldInfo(FieldDef[] fields) => _fields = fields;

        public int Count => _fields.Length;

        public string GetFieldName(int index) => _fields[index].Name;

        public FieldType GetFieldType(int index) => _fields[index].Type;

        public FieldType GetFieldType(string name) => _fields[IndexOf(name)].Type;

        internal int IndexOf(string name)
        {
            var index = Array.FindIndex(_fields, f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            return index >= 0 ? index : throw new FileGDBException($"There is no field {name}.");
        }

        internal int IndexOfType(FieldType type) => Array.FindIndex(_fields, f => f.Type == type);
    }

    /// <summary>
    /// The values of one row; a getter of the wrong type or a null value raises an error.
    /// </summary>
    public class Row : IDisposable
    {
        internal Row(FieldInfo fieldInfo, object[] values)
        {
            FieldInformation = fieldInfo;
            Values = values;
        }

        internal object[] Values { get; }

        public FieldInfo FieldInformation { get; }

        public bool IsNull(string name) => IsNull(FieldInformation.IndexOf(name));

        public bool IsNull(int index) => Values[index] == null;

        public int GetOID() => Get<int>(FieldInformation.IndexOfType(FieldType.FieldTypeOID));

        public ShapeBuffer GetGeometry() => Get<ShapeBuffer>(FieldInformation.IndexOfType(FieldType.FieldTypeGeometry));

        public byte[] GetBinary(string name) => Get<byte[]>(FieldInformation.IndexOf(name));
        public byte[] GetBinary(int index) => Get<byte[]>(index);
        public DateTime GetDate(string name) => Get<DateTime>(FieldInformation.IndexOf(name));
        public DateTime GetDate(int index) => Get<DateTime>(index);
        public double GetDouble(string name) => Get<double>(FieldInformation.IndexOf(name));
        public double GetDouble(int index) => Get<double>(index);
        public Guid GetGUID(string name) => Get<Guid>(FieldInformation.IndexOf(name));
        public Guid GetGUID(int index) => Get<Guid>(index);
        public int GetInteger(string name) => Get<int>(FieldInformation.IndexOf(name));
        public int GetInteger(int index) => Get<int>(index);
        public byte[] GetRaster(string name) => Get<byte[]>(FieldInformation.IndexOf(name));
        public float GetFloat(string name) => Get<float>(FieldInformation.IndexOf(name));
        public float GetFloat(int index) => Get<float>(index);
        public short GetShort(string name) => Get<short>(FieldInformation.IndexOf(name));
        public short GetShort(int index) => Get<short>(index);
        public string GetString(string name) => Get<string>(FieldInformation.IndexOf(name));
        public string GetString(int index) => Get<string>(index);
        public string GetXML(string name) => Get<string>(FieldInformation.IndexOf(name));
        public string GetXML(int index) => Get<string>(index);

        public void SetNull(string name) => Values[FieldInformation.IndexOf(name)] = null;

        public void SetDate(string name, DateTime value) => Set(name, FieldType.FieldTypeDate, value);

        public void SetInteger(string name, int value) => Set(name, FieldType.FieldTypeInteger, value);

        public void SetDouble(string name, double value) => Set(name, FieldType.FieldTypeDouble, value);

        public void SetString(string name, string value) => Set(name, FieldType.FieldTypeString, value);

        public void SetGeometry(ShapeBuffer shape)
        {
            var index = FieldInformation.IndexOfType(FieldType.FieldTypeGeometry);
            Values[index >= 0 ? index : throw new FileGDBException("The table has no geometry field.")] = shape.Copy();
        }

        private T Get<T>(int index) => index >= 0 && Values[index] is T value
            ? value
            : throw new FileGDBException($"The field {index} is null or not a {typeof(T).Name}.");

        private void Set(string name, FieldType type, object value)
        {
            var index = FieldInformation.IndexOf(name);
            Values[index] = FieldInformation.GetFieldType(index) == type
                ? value
                : throw new FileGDBException($"The field {name} is not a {type}.");
        }

        public void Dispose()
        {
        }
    }
}
