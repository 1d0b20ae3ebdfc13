// Stand-in for the ArcGIS Pro SDK's data access (ArcGIS.Core.Data): file geodatabases held in
// memory, keyed by their folder, with table definitions and rows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ArcGIS.Core.Geometry;

namespace ArcGIS.Core.Data
{
    /// <summary>
    /// Field types, with the Pro SDK's numbers.
    /// </summary>
    public enum FieldType
    {
        SmallInteger = 0,
        Integer = 1,
        Single = 2,
        Double = 3,
        String = 4,
        Date = 5,
        OID = 6,
        Geometry = 7,
        Blob = 8,
        Raster = 9,
        GUID = 10,
        GlobalID = 11,
        XML = 12
    }

    public class FileGeodatabaseConnectionPath
    {
        public FileGeodatabaseConnectionPath(Uri path) => Path = path;

        public Uri Path { get; }
    }

    public abstract class Datastore : IDisposable
    {
        public abstract string GetConnectionString();

        /// <summary>
        /// Disposing does nothing in this stub, where the Pro SDK's Datastore releases its
        /// connection to the data.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A datastore of a kind the host does not know.
    /// </summary>
    public class UnknownDatastore : Datastore
    {
        public override string GetConnectionString() => string.Empty;
    }

    /// <summary>
    /// A file geodatabase. Its tables live in memory for the life of the process, shared by every
    /// instance opened on the same folder.
    /// </summary>
    public class Geodatabase : Datastore
    {
        /// <summary>
        /// In this stub the tables live only in this process's memory, keyed by the full folder
        /// path, where the Pro SDK reads and writes the geodatabase's files on disk; nothing stored
        /// here outlives the process or is seen by another one.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Dictionary<string, TableData>> Stores =
            new ConcurrentDictionary<string, Dictionary<string, TableData>>();

        private readonly string _path;
        private readonly Dictionary<string, TableData> _tables;

        /// <summary>
        /// Opens the geodatabase in an existing folder; a folder this process has not written
        /// opens empty.
        /// </summary>
        public Geodatabase(FileGeodatabaseConnectionPath connectionPath)
        {
            _path = Path.GetFullPath(connectionPath.Path.LocalPath);
            // Here a missing folder throws DirectoryNotFoundException and any existing folder
            // opens, even one that holds no geodatabase, where the Pro SDK opens only a real file
            // geodatabase.
            if (!Directory.Exists(_path))
            {
                throw new DirectoryNotFoundException($"The geodatabase {_path} does not exist.");
            }

            _tables = Stores.GetOrAdd(_path, _ => new Dictionary<string, TableData>(StringComparer.OrdinalIgnoreCase));
        }

        internal static Geodatabase Create(FileGeodatabaseConnectionPath connectionPath)
        {
            var path = Path.GetFullPath(connectionPath.Path.LocalPath);
            if (Directory.Exists(path))
            {
                throw new IOException($"The geodatabase {path} already exists.");
            }

            // Creating makes only an empty folder and an empty in-memory store, where the Pro SDK
            // writes a file geodatabase into the new folder.
            Directory.CreateDirectory(path);
            Stores[path] = new Dictionary<string, TableData>(StringComparer.OrdinalIgnoreCase);
            return new Geodatabase(connectionPath);
        }

        public override string GetConnectionString() => $"DATABASE={_path}";

        /// <summary>
        /// The definitions of exactly this kind: tables without feature classes, or feature classes.
        /// </summary>
        public IReadOnlyList<T> GetDefinitions<T>() where T : TableDefinition
        {
            lock (_tables)
            {
                return _tables.Values.Select(t => t.Definition).Where(d => d.GetType() == typeof(T)).Cast<T>().ToList();
            }
        }

        public T GetDefinition<T>(string name) where T : TableDefinition
        {
            var definition = Find(name).Definition;
            if (definition.GetType() != typeof(T))
            {
                throw new InvalidOperationException($"{name} is not a {typeof(T).Name}.");
            }

            return (T)definition;
        }

        public T OpenDataset<T>(string name) where T : Dataset
        {
            var data = Find(name);
            return (T)(Dataset)(data.Definition is FeatureClassDefinition ? new FeatureClass(this, data) : new Table(this, data));
        }

        private TableData Find(string name)
        {
            lock (_tables)
            {
                return _tables.TryGetValue(name, out var table)
                    ? table
                    : throw new InvalidOperationException($"The dataset {name} does not exist in {_path}.");
            }
        }

        /// <summary>
        /// Creates a table or replaces the definition of an existing one, keeping its rows' values
        /// by field name. Returns the error, or null.
        /// </summary>
        internal string Define(TableDefinition definition, bool create)
        {
            var name = definition.GetName();
            var fields = definition.GetFields();
            var badField = fields.FirstOrDefault(f => !Enum.IsDefined(f.FieldType)
                || fields.Count(o => string.Equals(o.Name, f.Name, StringComparison.OrdinalIgnoreCase)) > 1);
            lock (_tables)
            {
                var exists = _tables.TryGetValue(name, out var table);
                if (create == exists)
                {
                    return exists ? $"{name} already exists." : $"{name} does not exist.";
                }

                if (badField != null)
                {
                    return $"The field {badField.Name} of {name} is doubled or of an unknown type.";
                }

                if (create)
                {
                    _tables[name] = new TableData { Definition = definition, Rows = new List<object[]>(), NextOid = 1 };
                    return null;
                }

                lock (table)
                {
                    table.Rows = table.Rows.Select(values => fields.Select(f =>
                    {
                        var i = table.Definition.FindField(f.Name);
                        return i < 0 ? null : values[i];
                    }).ToArray()).ToList();
                    table.Definition = definition;
                }

                return null;
            }
        }
    }

    internal class TableData
    {
        internal TableDefinition Definition;
        internal List<object[]> Rows;
        internal long NextOid;
    }

    public class Field
    {
        internal Field(string name, FieldType fieldType, int length, string aliasName)
        {
            Name = name;
            FieldType = fieldType;
            Length = length;
            AliasName = aliasName;
        }

        public string Name { get; }

        public string AliasName { get; }

        public FieldType FieldType { get; }

        public int Length { get; }

        public bool IsEditable => FieldType != FieldType.OID && FieldType != FieldType.GlobalID;
    }

    public class TableDefinition : IDisposable
    {
        private readonly string _name;
        private readonly IReadOnlyList<Field> _fields;

        internal TableDefinition(string name, IReadOnlyList<Field> fields)
        {
            _name = name;
            _fields = fields;
            OidIndex = fields.ToList().FindIndex(f => f.FieldType == FieldType.OID);
        }

        public string GetName() => _name;

        public IReadOnlyList<Field> GetFields() => _fields;

        internal int OidIndex { get; }

        public string GetObjectIDField() => OidIndex < 0 ? string.Empty : _fields[OidIndex].Name;

        public int FindField(string name)
        {
            for (var i = 0; i < _fields.Count; i++)
            {
                if (string.Equals(_fields[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        public void Dispose()
        {
        }
    }

    public class FeatureClassDefinition : TableDefinition
    {
        private readonly GeometryType _shapeType;
        private readonly SpatialReference _spatialReference;

        internal FeatureClassDefinition(string name, IReadOnlyList<Field> fields, GeometryType shapeType,
            SpatialReference spatialReference) : base(name, fields)
        {
            _shapeType = shapeType;
            _spatialReference = spatialReference;
        }

        public GeometryType GetShapeType() => _shapeType;

        public SpatialReference GetSpatialReference() => _spatialReference;
    }

    public abstract class Dataset : IDisposable
    {
        public abstract string GetName();

        public abstract Datastore GetDatastore();

        /// <summary>
        /// Disposing does nothing in this stub, where the Pro SDK's Dataset releases the dataset it
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A table (or feature class) of a geodatabase.
    /// </summary>
    public class Table : Dataset
    {
        private readonly Geodatabase _geodatabase;
        private readonly TableData _data;

        internal Table(Geodatabase geodatabase, TableData data)
        {
            _geodatabase = geodatabase;
            _data = data;
        }

        public override string GetName() => _data.Definition.GetName();

        public override Datastore GetDatastore() => _geodatabase;

        public TableDefinition GetDefinition() => _data.Definition;

        public RowBuffer CreateRowBuffer() => new RowBuffer(_data.Definition, new object[_data.Definition.GetFields().Count]);

        /// <summary>
        /// Stores a copy of the buffer's values under the next object id.
        /// </summary>
        public Row CreateRow(RowBuffer rowBuffer)
        {
            var values = (object[])rowBuffer.Values.Clone();
            lock (_data)
            {
                values[_data.Definition.OidIndex] = _data.NextOid++;

                _data.Rows.Add(values);
            }

            return new Row(_data.Definition, values);
        }

        /// <summary>
        /// The rows the query filter selects; without a filter or where clause, every row.
        /// </summary>
        public RowCursor Search(QueryFilter queryFilter, bool useRecyclingCursor = true)
        {
            // The recycling flag is ignored: the matching rows are copied into a list when Search
            // is called, and each read of Current builds a new Row, where the Pro SDK's recycling
            // cursor reuses one row object.
            lock (_data)
            {
                var match = QueryFilter.Matcher(queryFilter, _data.Definition);
                return new RowCursor(_data.Definition, _data.Rows.Where(match).ToList());
            }
        }

        public Selection Select(QueryFilter queryFilter)
        {
            var objectIds = new List<long>();
            using (var cursor = Search(queryFilter))
            {
                while (cursor.MoveNext())
                {
                    objectIds.Add(cursor.Current.GetObjectID());
                }
            }

            return new Selection(objectIds);
        }

        /// <summary>
        /// A table of this stand-in is never joined.
        /// </summary>
        public bool IsJoinedTable() => false;

        public Join GetJoin() => throw new InvalidOperationException($"{GetName()} is not joined.");
    }

    /// <summary>
    /// A feature class: a table whose definition has a shape.
    /// </summary>
    public class FeatureClass : Table
    {
        internal FeatureClass(Geodatabase geodatabase, TableData data) : base(geodatabase, data)
        {
        }

        public new FeatureClassDefinition GetDefinition() => (FeatureClassDefinition)base.GetDefinition();
    }

    /// <summary>
    /// The join of a table with its origin table.
    /// </summary>
    public class Join
    {
        private readonly Table _originTable;

        internal Join(Table originTable) => _originTable = originTable;

        public Table GetOriginTable() => _originTable;
    }

    /// <summary>
    /// The object ids of selected rows.
    /// </summary>
    public class Selection : IDisposable
    {
        private readonly IReadOnlyList<long> _objectIds;

        public Selection(IEnumerable<long> objectIds) => _objectIds = objectIds.ToList();

        public int GetCount() => _objectIds.Count;

        public IReadOnlyList<long> GetObjectIDs() => _objectIds;

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A query. Its where clause may be empty (every row), "1 = 0" (no row) or name object ids:
    /// "FIELD IN (1,2,3)", with at least one id.
    /// </summary>
    public class QueryFilter
    {
        public string WhereClause { get; set; }

        internal static Func<object[], bool> Matcher(QueryFilter queryFilter, TableDefinition definition)
        {
            var clause = queryFilter?.WhereClause;
            if (string.IsNullOrWhiteSpace(clause))
            {
                return _ => true;
            }

            if ("1 = 0" == clause.Trim())
            {
                return _ => false;
            }

            // Only an empty clause, "1 = 0" and a single IN list of object ids are understood
            // here, and any other clause throws NotSupportedException, where the Pro SDK hands
            // general SQL where clauses to the geodatabase.
            var open = clause.IndexOf(" IN (", StringComparison.OrdinalIgnoreCase);
            var index = open < 0 ? -1 : definition.FindField(clause.Substring(0, open).Trim());
            if (index < 0 || !clause.TrimEnd().EndsWith(")") || clause.TrimEnd().EndsWith("()"))
            {
                throw new NotSupportedException($"The where clause {clause} is not supported.");
            }

            var list = clause.Substring(open + 5).TrimEnd().TrimEnd(')');
            var ids = new HashSet<long>(list.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(id => long.Parse(id.Trim(), CultureInfo.InvariantCulture)));
            return values => values[index] != null && ids.Contains(System.Convert.ToInt64(values[index], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Field values by index or name; a value must fit the field's type.
    /// </summary>
    public class RowBuffer : IDisposable
    {
        internal RowBuffer(TableDefinition definition, object[] values)
        {
            Definition = definition;
            Values = values;
        }

        internal TableDefinition Definition { get; }

        internal object[] Values { get; }

        public object this[int index]
        {
            get => Values[index];
            set => Values[index] = Convert(Definition.GetFields()[index], value);
        }

        public object this[string name]
        {
            get => this[IndexOf(name)];
            set => this[IndexOf(name)] = value;
        }

        private int IndexOf(string name)
        {
            var index = Definition.FindField(name);
            return index >= 0 ? index : throw new ArgumentException($"No field {name}.", nameof(name));
        }

        private static object Convert(Field field, object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            var culture = CultureInfo.InvariantCulture;
            switch (field.FieldType)
            {
                case FieldType.SmallInteger:
                    return System.Convert.ToInt16(value, culture);
                case FieldType.Integer:
                    return System.Convert.ToInt32(value, culture);
                case FieldType.Single:
                    return System.Convert.ToSingle(value, culture);
                case FieldType.Double:
                    return System.Convert.ToDouble(value, culture);
                case FieldType.Date:
                    return System.Convert.ToDateTime(value, culture);
                case FieldType.Geometry:
                    return (Geometry.Geometry)value;
                case FieldType.String:
                    var text = System.Convert.ToString(value, culture);
                    return text.Length <= field.Length
                        ? text
                        : throw new ArgumentException($"The text is longer than the {field.Length} characters of {field.Name}.");
                default:
                    return value;
            }
        }

        public void Dispose()
        {
        }
    }

    public class Row : RowBuffer
    {
        internal Row(TableDefinition definition, object[] values) : base(definition, values)
        {
        }

        public long GetObjectID() => (long)Values[Definition.OidIndex];

        public IReadOnlyList<Field> GetFields() => Definition.GetFields();

        public int FindField(string name) => Definition.FindField(name);

        /// <summary>
        /// A row of this stand-in is read as it is stored: none of its values has changed.
        /// </summary>
        public bool HasValueChanged(int index) => false;
    }

    public class RowCursor : IDisposable
    {
        private readonly TableDefinition _definition;
        private readonly IEnumerator<object[]> _rows;

        internal RowCursor(TableDefinition definition, IEnumerable<object[]> rows)
        {
            _definition = definition;
            _rows = rows.GetEnumerator();
        }

        public Row Current => new Row(_definition, _rows.Current);

        public bool MoveNext() => _rows.MoveNext();

        public int FindField(string name) => _definition.FindField(name);

        public void Dispose() => _rows.Dispose();
    }
}
