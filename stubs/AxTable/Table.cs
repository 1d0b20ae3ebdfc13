// Stand-in for the table control's table: attributes and records held in lists, qualified
// records, and a delimited text file loaded with the Import* options.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace AxTable
{
    /// <summary>
    /// Keeps the table's attributes and records in lists. LoadFile splits each line with Split,
    /// turns file lines into columns unless ImportTransposed is set, takes names from the attribute
    /// line or else "Column n", and reuses an attribute that already has the same name. It then
    /// adds one qualified record per data row, giving empty cells null and passing other cells
    /// through Attribute.Convert. Setting an attribute's Format makes Table.Convert rework that
    /// attribute's value in every record. Qualify and QualifyAll mark records and raise
    /// QualificationChanged. Iterators walk a snapshot of the lists, so later changes do not show
    /// in them.
    /// </summary>
    public class Table : ITable
    {
        private readonly List<Record> _records = new List<Record>();
        private readonly AttributeGroup _attributes;

        public Table()
        {
            _attributes = new AttributeGroup(this);
        }

        public bool ImportHasAttributeNames { get; set; }
        public int ImportAttributeLine { get; set; }
        public CodePage ImportCodePage { get; set; }
        public int ImportDataLine { get; set; }
        public Encoding ImportEncoding { get; set; }
        public string ImportDelimiter { get; set; }
        public int ImportMaxRecords { get; set; }
        public string ImportQuote { get; set; }
        public bool ImportTransposed { get; set; }

        public int LanguageId { get; private set; }

        public string LanguagePath { get; private set; }

        public IAttributeGroup Attributes => _attributes;

        public int RecordCount => _records.Count;

        public int QualifiedRecordCount => _records.Count(record => record.IsQualified);

        public event EventHandler QualificationChanged;

        public IAttributeIterator GetAllLeafAttributes() => new AttributeIterator(_attributes.List);

        public IRecordIterator GetAllRecords() => new RecordIterator(_records);

        public IRecordIterator GetQualifiedRecords() => new RecordIterator(_records.Where(record => record.IsQualified));

        public IRecord CreateRecord()
        {
            var record = new Record { IsQualified = true };
            _records.Add(record);
            return record;
        }

        public void DeleteRecord(IRecord record) => _records.Remove((Record)record);

        public void Qualify(ICollection<IRecord> records)
        {
            var qualified = new HashSet<IRecord>(records);
            _records.ForEach(record => record.IsQualified = qualified.Contains(record));
            QualificationChanged?.Invoke(this, EventArgs.Empty);
        }

        public void QualifyAll()
        {
            _records.ForEach(record => record.IsQualified = true);
            QualificationChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetLanguage(int languageId, string path, bool refresh)
        {
            LanguageId = languageId;
            LanguagePath = path;
        }

        /// <summary>
        /// Lines are records (columns attributes) when ImportTransposed is set, else the other way
        /// round. Names come from the attribute line; appended files fill attributes of the same name.
        /// </summary>
        public void LoadFile(string fileName, bool append)
        {
            List<string[]> rows;
            try
            {
                var encoding = CodePagesEncodingProvider.Instance.GetEncoding((int)ImportCodePage);
                rows = File.ReadAllLines(fileName, encoding).Select(Split).ToList();
            }
            catch (IOException ex)
            {
                throw new COMException(ex.Message, ex.HResult);
            }

            if (!ImportTransposed)
            {
                var width = rows.Count == 0 ? 0 : rows.Max(row => row.Length);
                rows = Enumerable.Range(0, width)
                    .Select(column => rows.Select(row => column < row.Length ? row[column] : string.Empty).ToArray())
                    .ToList();
            }

            if (!append)
            {
                _records.Clear();
                _attributes.List.Clear();
            }

            var names = ImportHasAttributeNames && 0 < ImportAttributeLine && ImportAttributeLine <= rows.Count
                ? rows[ImportAttributeLine - 1]
                : Array.Empty<string>();
            var attributes = new Attribute[rows.Count == 0 ? 0 : rows.Max(row => row.Length)];
            for (var i = 0; i < attributes.Length; i++)
            {
                var name = i < names.Length ? names[i] : $"Column {i + 1}";
                attributes[i] = _attributes.List.OfType<Attribute>().FirstOrDefault(attribute => attribute.Name == name)
                                ?? (Attribute)_attributes.AddAttribute(name, string.Empty);
            }

            var data = rows.Skip(Math.Max(0, ImportDataLine - 1)).Where(row => 1 < row.Length || 0 < row[0].Length);
            foreach (var cells in 0 <= ImportMaxRecords ? data.Take(ImportMaxRecords) : data)
            {
                var record = CreateRecord();
                for (var i = 0; i < cells.Length; i++)
                {
                    record[attributes[i]] = 0 == cells[i].Length ? null : attributes[i].Convert(cells[i]);
                }
            }
        }

        private string[] Split(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            var quote = ImportQuote ?? string.Empty;
            var quoted = false;
            for (var i = 0; i < line.Length;)
            {
                if (0 < quote.Length && 0 == string.CompareOrdinal(line, i, quote, 0, quote.Length))
                {
                    // A doubled quote inside a quoted cell stands for the quote itself.
                    if (quoted && 0 == string.CompareOrdinal(line, i + quote.Length, quote, 0, quote.Length))
                    {
                        cell.Append(quote);
                        i += quote.Length;
                    }
                    else
                    {
                        quoted = !quoted;
                    }

                    i += quote.Length;
                }
                else if (!quoted && 0 == string.CompareOrdinal(line, i, ImportDelimiter, 0, ImportDelimiter.Length))
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                    i += ImportDelimiter.Length;
                }
                else
                {
                    cell.Append(line[i++]);
                }
            }

            cells.Add(cell.ToString());
            return cells.ToArray();
        }

        internal void Convert(Attribute attribute)
        {
            _records.ForEach(record => record[attribute] = attribute.Convert(record[attribute]));
        }
    }

    internal class Attribute : IAttribute
    {
        private readonly Table _table;
        private string _format;

        internal Attribute(Table table, string name, string format)
        {
            _table = table;
            Name = name;
            _format = format;
        }

        public string Name { get; }

        public string Uuid { get; } = Guid.NewGuid().ToString();

        public string DataType =>
            !_format.Contains('#') ? "STRING" : _format.Contains('.') || _format.Contains(',') ? "DOUBLE" : "INTEGER";

        public string Format
        {
            get => _format;
            set
            {
                _format = value;
                _table.Convert(this);
            }
        }

        public bool AllowEdit { get; set; } = true;
        public bool AllowDelete { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowRedefine { get; set; } = true;
        public bool AllowRename { get; set; } = true;

        /// <summary>Text becomes a number in a number attribute (the format's separator is the
        /// decimal one), or null when it does not parse; other values stay.</summary>
        internal object Convert(object value)
        {
            if (value is not string text || "STRING" == DataType)
            {
                return value;
            }

            var comma = _format.Contains(',');
            var numberFormat = new NumberFormatInfo
            {
                NumberDecimalSeparator = comma ? "," : ".",
                NumberGroupSeparator = comma ? "." : ","
            };
            if ("INTEGER" == DataType)
            {
                return long.TryParse(text, NumberStyles.Integer, numberFormat, out var integer) ? integer : null;
            }

            return double.TryParse(text, NumberStyles.Float, numberFormat, out var number) ? number : null;
        }
    }

    internal class AttributeGroup : IAttributeGroup
    {
        private readonly Table _table;

        internal AttributeGroup(Table table)
        {
            _table = table;
        }

        internal List<IAttributeBase> List { get; } = new List<IAttributeBase>();

        public string Name => string.Empty;

        public IReadOnlyList<IAttributeBase> Attributes => List;

        public IAttributeBase AddAttribute(string name, string format)
        {
            var attribute = new Attribute(_table, name, format);
            List.Add(attribute);
            return attribute;
        }
    }

    internal class Record : IRecord
    {
        private readonly Dictionary<IAttribute, object> _values = new Dictionary<IAttribute, object>();

        internal bool IsQualified { get; set; }

        public object this[IAttribute attribute]
        {
            get => _values.TryGetValue(attribute, out var value) ? value : null;
            set => _values[attribute] = value;
        }

        public object get_Value(IAttribute attribute) => this[attribute];
    }

    /// <summary>Walks a copy of the list taken when it was made.</summary>
    internal class Iterator<T> where T : class
    {
        private readonly List<T> _items;
        private int _position;

        internal Iterator(IEnumerable<T> items)
        {
            _items = new List<T>(items);
        }

        public int Count => _items.Count;

        public bool Start()
        {
            _position = 0;
            return 0 < _items.Count;
        }

        public T MoveNext() => _position < _items.Count ? _items[_position++] : null;
    }

    internal class RecordIterator : Iterator<IRecord>, IRecordIterator
    {
        internal RecordIterator(IEnumerable<IRecord> records) : base(records)
        {
        }
    }

    internal class AttributeIterator : Iterator<IAttributeBase>, IAttributeIterator
    {
        internal AttributeIterator(IEnumerable<IAttributeBase> attributes) : base(attributes)
        {
        }
    }
}
