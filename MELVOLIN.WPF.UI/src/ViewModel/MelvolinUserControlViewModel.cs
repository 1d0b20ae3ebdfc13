using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using AxTable;
using MELVOLIN.Contracts;
using MELVOLIN.Pro.Workflow;
using MELVOLIN.WPF.UI.Command;
using MELVOLIN.WPF.UI.Model;

namespace MELVOLIN.WPF.UI.ViewModel;

/// <summary>
/// The view model of one table tab: it wraps the table control, keeps the record cache while the
/// table is connected to a dataset, and holds back qualifications asked for during a transaction
/// until the transaction ends. As an IMelvolinTable it is exported to a geodatabase.
/// </summary>
public class MelvolinUserControlViewModel : INotifyPropertyChanged, IMelvolinTable
{
    /// <summary>
    /// The names that the geodatabase gives its own object-id and shape fields.
    /// </summary>
    private static readonly string[] ReservedFieldNames = { "OBJECTID", "SHAPE" };

    private readonly AxTable.ITable _table;
    private string _sourceName;
    private bool _isConnected;
    private IDataset _connectedDataset;
    private SimpleRecordCache _recordCache;
    private TransactionChanges _transactionChanges;

    public MelvolinUserControlViewModel() : this(new AxTableControl())
    {
    }

    private MelvolinUserControlViewModel(AxTableControl axCtrl) : this(axCtrl.Table)
    {
        AxCtrl = axCtrl;
    }

    /// <summary>
    /// Wraps the table alone, without the control that shows it.
    /// </summary>
    internal MelvolinUserControlViewModel(AxTable.ITable table)
    {
        _table = table;
        Table.QualificationChanged += TableQualificationChanged;
        AnalysisToolbarCommand = new AnalysisToolbarCommand(this);
        NavigationToolbarCommand = new NavigationToolbarCommand(this);
        QueryToolbarCommand = new QueryToolbarCommand(this);
        EditToolbarCommand = new EditToolbarCommand(this);
        DeleteRecordsToolbarCommand = new DeleteRecordsToolbarCommand(this);
        DefineGeometryColumnToolbarCommand = new DefineGeometryColumnToolbarCommand(this);
        CoordCommand = new CoordCommand(this);
        CreateMapMemberCommand = new CreateMapMemberCommand(this);
        AppendFileToolbarCommand = new AppendFileToolbarCommand(this);
        SaveFileToolbarCommand = new SaveFileToolbarCommand(this);
        CalculateQualityToolbarCommand = new CalculateQualityToolbarCommand(this);
        ConnectionStatusToolbarCommand = new ConnectionStatusToolbarCommand(this);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised when the connection is switched on or off.
    /// </summary>
    public event EventHandler ConnectionChanged;

    /// <summary>
    /// Raised when the qualified records change, unless SuppressEvents is set.
    /// </summary>
    public event EventHandler QualifiedRecordsChanged;

    public event EventHandler<QualityScoreEventArgs> QualityScoreCalculated;

    public event EventHandler<TableExportedEventArgs> TableExported;

    public AxTableControl AxCtrl { get; }

    private AxTable.ITable Table => _table;

    public ICommand AnalysisToolbarCommand { get; }

    public ICommand NavigationToolbarCommand { get; }

    public ICommand QueryToolbarCommand { get; }

    public ICommand EditToolbarCommand { get; }

    public ICommand DeleteRecordsToolbarCommand { get; }

    public ICommand DefineGeometryColumnToolbarCommand { get; }

    public ICommand CoordCommand { get; }

    public ICommand CreateMapMemberCommand { get; }

    public ICommand SaveFileToolbarCommand { get; }

    public ICommand AppendFileToolbarCommand { get; }

    public ICommand CalculateQualityToolbarCommand { get; }

    public ICommand ConnectionStatusToolbarCommand { get; }

    public string SourceName
    {
        get => _sourceName;
        set
        {
            _sourceName = value;
            OnPropertyChanged();
        }
    }

    public IGeometryDefinition GeometryDefinition { get; set; }

    /// <summary>
    /// Reads the point of a record from the columns chosen at the import, whatever their names.
    /// </summary>
    public ICoordinateExtractor CoordinateExtractor { get; set; }

    /// <summary>
    /// The fields of the leaf attributes, named validly and uniquely, and a shape field when the
    /// geometry is a point.
    /// </summary>
    public IList<IFieldDefinition> Fields => CreateFields(out _);

    public bool ShowAnalysisBar
    {
        get => AxCtrl.ShowAnalysisBar;
        set
        {
            AxCtrl.ShowAnalysisBar = value;
            OnPropertyChanged();
        }
    }

    public bool ShowNavigationBar
    {
        get => AxCtrl.ShowNavigationBar;
        set
        {
            AxCtrl.ShowNavigationBar = value;
            OnPropertyChanged();
        }
    }

    public bool ShowQueryBar
    {
        get => AxCtrl.ShowQueryBar;
        set
        {
            AxCtrl.ShowQueryBar = value;
            OnPropertyChanged();
        }
    }

    public bool IsEditable
    {
        get => !AxCtrl.ReadOnly;
        set
        {
            AxCtrl.ReadOnly = !value;
            OnPropertyChanged();
        }
    }

    public bool IsConnected
    {
        get => _isConnected;
        set
        {
            if (value == _isConnected)
            {
                return;
            }

            _isConnected = value;
            OnPropertyChanged();
            ConnectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Connecting builds the record cache from the ids the records hold (each its own object id);
    /// disconnecting drops it.
    /// </summary>
    public IDataset ConnectedDataset
    {
        get => _connectedDataset;
        set
        {
            _connectedDataset = value;
            _recordCache = null == value ? null : CreateRecordCache();
            OnPropertyChanged();
        }
    }

    public IRecordCache RecordCache => _recordCache;

    public bool SuppressEvents { get; set; }

    public bool IsInTransaction => null != _transactionChanges;

    public IAttributeGroup Attributes => Table.Attributes;

    public int RecordCount => Table.RecordCount;

    public int QualifiedRecordCount => Table.QualifiedRecordCount;

    public int LeafAttributeCount => Table.GetAllLeafAttributes().Count;

    /// <summary>
    /// The first leaf attribute holds the record ids.
    /// </summary>
    public IAttribute IdentifierAttribute => GetLeafAttributes().FirstOrDefault();

    /// <summary>
    /// The object ids of the qualified records; empty when every record is qualified.
    /// </summary>
    public ICollection<long> SelectedObjectIds
    {
        get
        {
            var objectIds = new List<long>();
            if (QualifiedRecordCount == RecordCount)
            {
                return objectIds;
            }

            var idAttribute = IdentifierAttribute;
            foreach (var record in Enumerate(Table.GetQualifiedRecords()))
            {
                if (TryGetId(record, idAttribute, out var id))
                {
                    objectIds.Add(null == _recordCache ? id : _recordCache.GetObjectId(id));
                }
            }

            return objectIds;
        }
    }

    public static void InitializeTableManager()
    {
        Interop.Table2COM.IManager manager = new Interop.Table2COM.ManagerClass();
        manager.Initialize();
    }

    /// <summary>
    /// The table speaks the user interface's language; its language files lie beside this assembly.
    /// </summary>
    internal static void SetLanguageForTable(LocalizableTable table)
    {
        table.SetLanguage(CultureInfo.CurrentUICulture.LCID,
            Path.GetDirectoryName(typeof(MelvolinUserControlViewModel).Assembly.Location));
    }

    public static string GetDateTimeFormat()
    {
        var format = CultureInfo.CurrentCulture.DateTimeFormat;
        return $"{format.ShortDatePattern} {format.LongTimePattern}";
    }

    public void Initialize()
    {
        SetLanguageForTable(LocalizableTable.CreateAxTableInstance(Table));
    }

    /// <summary>
    /// With scanFormats, text attributes whose values read as numbers get the number format that
    /// fits them (German or English separators).
    /// </summary>
    public void LoadFile(string fileName, bool useImportDefinition, bool append, bool scanFormats)
    {
        if (useImportDefinition)
        {
            ImportDefinitionEnvironment.UpdateTableOptions(Table);
        }

        Table.LoadFile(fileName, append);
        if (scanFormats)
        {
            ScanFormats();
        }
    }

    public void AppendFiles(string[] fileNames)
    {
        foreach (var fileName in fileNames)
        {
            LoadFile(fileName, true, true, true);
        }

        Refresh();
    }

    /// <summary>
    /// Each row of the array becomes a record; column i goes to leaf attribute i.
    /// </summary>
    public void AppendRecords(ref Array records)
    {
        var attributes = GetLeafAttributes();
        for (var row = 0; row < records.GetLength(0); row++)
        {
            var record = Table.CreateRecord();
            for (var column = 0; column < attributes.Count; column++)
            {
                record[attributes[column]] = records.GetValue(row, column);
            }
        }
    }

    /// <summary>
    /// Fills the array, sized QualifiedRecordCount by LeafAttributeCount, with the qualified records.
    /// </summary>
    public void GetQualifiedRecordsAsArray(ref Array records)
    {
        var attributes = GetLeafAttributes();
        var row = 0;
        foreach (var record in Enumerate(Table.GetQualifiedRecords()))
        {
            for (var column = 0; column < attributes.Count; column++)
            {
                records.SetValue(record.get_Value(attributes[column]), row, column);
            }

            row++;
        }
    }

    public IAttributeIterator GetAllLeafAttributes()
    {
        return Table.GetAllLeafAttributes();
    }

    /// <summary>
    /// The coordinate attributes, X before Y; only those found.
    /// </summary>
    public IList<IAttribute> GetSortedShapeAttributes()
    {
        var visitor = new CoordinateAttributeVisitor();
        visitor.VisitGroup(Table.Attributes);
        var shapeAttributes = new List<IAttribute>();
        if (null != visitor.XAttribute)
        {
            shapeAttributes.Add(visitor.XAttribute);
        }

        if (null != visitor.YAttribute)
        {
            shapeAttributes.Add(visitor.YAttribute);
        }

        return shapeAttributes;
    }

    public IRecord CreateRecord()
    {
        return Table.CreateRecord();
    }

    public void DeleteQualifiedRecords()
    {
        foreach (var record in Enumerate(Table.GetQualifiedRecords()))
        {
            Table.DeleteRecord(record);
        }
    }

    /// <summary>
    /// The X and Y attributes make the geometry a point, in the spatial reference already chosen
    /// or else WGS 84; false when the table has no such pair.
    /// </summary>
    public bool DefineGeometryColumns()
    {
        if (2 != GetSortedShapeAttributes().Count)
        {
            return false;
        }

        GeometryDefinition = new SimpleGeometryDefinition
        {
            GeometryType = GeometryType.Point,
            SpatialReference = GeometryDefinition?.SpatialReference ?? new SimpleSpatialReference { Wkid = 4326 }
        };
        return true;
    }

    public void SetSpatialReference(int wkid)
    {
        GeometryDefinition = new SimpleGeometryDefinition
        {
            GeometryType = GeometryDefinition?.GeometryType ?? GeometryType.None,
            SpatialReference = new SimpleSpatialReference { Wkid = wkid }
        };
    }

    /// <summary>
    /// Writes the table as the import options read it: names on the attribute line, a record per
    /// line, cells quoted where they hold the delimiter or the quote.
    /// </summary>
    public void SaveFile(string fileName)
    {
        var options = ImportDefinitionEnvironment.DefaultImportFileDefinition;
        var attributes = GetLeafAttributes();
        var lines = new List<string>();
        if (options.ImportHasAttributeNames)
        {
            lines.Add(ToLine(attributes.Select(a => a.Name), options));
        }

        foreach (var record in Enumerate(Table.GetAllRecords()))
        {
            lines.Add(ToLine(attributes.Select(a => Convert.ToString(record.get_Value(a), CultureInfo.InvariantCulture)), options));
        }

        File.WriteAllLines(fileName, lines, CodePagesEncodingProvider.Instance.GetEncoding((int)options.ImportCodePage));
    }

    /// <summary>
    /// Writes every record into a new table or point feature class of the geodatabase; the
    /// result is to be registered when this table is not connected yet.
    /// </summary>
    public MelvolinTableExportResult Export(string geodatabasePath, IProgressable progressable)
    {
        CreateFields(out var fieldMap);
        var shapeAttributes = GetSortedShapeAttributes();
        var records = new SimpleRecord(Table.GetAllRecords())
        {
            FieldMap = fieldMap,
            CoordinateExtractor = CoordinateExtractor,
            XAttribute = 2 == shapeAttributes.Count ? shapeAttributes[0] : null,
            YAttribute = 2 == shapeAttributes.Count ? shapeAttributes[1] : null
        };
        var result = new MelvolinTableExporter().ExportToGeodatabase(this, ReadAll(records), geodatabasePath, progressable);
        if (null != result)
        {
            result.ShouldBeRegistered = !IsConnected;
        }

        return result;
    }

    public void OnTableExported(MelvolinTableExportResult result)
    {
        TableExported?.Invoke(this, new TableExportedEventArgs(result));
    }

    public void DeleteRecords(ICollection<long> objectIds)
    {
        foreach (var record in FindRecords(objectIds, IdentifierAttribute).Values)
        {
            Table.DeleteRecord(record);
        }
    }

    /// <summary>
    /// The records whose id attribute holds the id of one of the object ids, keyed by object id.
    /// </summary>
    public IDictionary<long, IRecord> FindRecords(ICollection<long> objectIds, IAttribute idAttribute)
    {
        return FindRecords(Table.GetAllRecords(), objectIds, idAttribute);
    }

    public IDictionary<long, IRecord> FindQualifiedRecords(ICollection<long> objectIds, IAttribute idAttribute)
    {
        return FindRecords(Table.GetQualifiedRecords(), objectIds, idAttribute);
    }

    /// <summary>
    /// Qualifies the records of the object ids, or every record when there are none. During a
    /// transaction only the last call counts, and it is applied when the transaction ends.
    /// </summary>
    public void QualifyRecords(ICollection<long> objectIds)
    {
        if (IsInTransaction)
        {
            _transactionChanges.SetSelection(objectIds);
            return;
        }

        if (0 == objectIds.Count)
        {
            Table.QualifyAll();
        }
        else
        {
            Table.Qualify(FindRecords(objectIds, IdentifierAttribute).Values);
        }
    }

    public void StartTransaction()
    {
        _transactionChanges = new TransactionChanges();
    }

    public void EndTransaction()
    {
        var changes = _transactionChanges;
        _transactionChanges = null;
        if (changes is { HasSelectionChanges: true })
        {
            // The held back qualification came from the map, so it does not go back to it.
            SuppressEvents = true;
            try
            {
                QualifyRecords(changes.Selection);
            }
            finally
            {
                SuppressEvents = false;
            }
        }
    }

    public void CancelTransaction()
    {
        _transactionChanges = null;
    }

    public void Refresh()
    {
        AxCtrl.Refresh();
    }

    public ITableQualityResult CalculateQualityScore()
    {
        return CalculateQualityScore(Table, SourceName);
    }

    /// <summary>
    /// Completeness: each attribute scores the percentage of records that hold a value (not empty
    /// text), the table the mean of its attributes' scores; no records or attributes score 0.
    /// </summary>
    internal static ITableQualityResult CalculateQualityScore(AxTable.ITable table, string name)
    {
        var result = new TableQualityResult { Name = name };
        var attributes = GetLeafAttributes(table);
        var filled = new int[attributes.Count];
        var records = Enumerate(table.GetAllRecords()).ToList();
        foreach (var record in records)
        {
            for (var i = 0; i < attributes.Count; i++)
            {
                if (!string.IsNullOrWhiteSpace(record.get_Value(attributes[i])?.ToString()))
                {
                    filled[i]++;
                }
            }
        }

        for (var i = 0; i < attributes.Count; i++)
        {
            result.AttributeResults.Add(new AttributeQualityResult(result)
            {
                Name = attributes[i].Name,
                Score = 0 == records.Count ? 0 : (int)Math.Round(100.0 * filled[i] / records.Count)
            });
        }

        result.Score = 0 == attributes.Count ? 0 : (int)Math.Round(result.AttributeResults.Average(a => a.Score));
        return result;
    }

    public void OnQualityScoreCalculated(ITableQualityResult result)
    {
        QualityScoreCalculated?.Invoke(this, new QualityScoreEventArgs(result));
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void TableQualificationChanged(object sender, EventArgs e)
    {
        if (!SuppressEvents)
        {
            QualifiedRecordsChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Text attributes whose values read as numbers get the fitting number format.
    /// </summary>
    private void ScanFormats()
    {
        var scans = GetLeafAttributes().Where(a => "STRING" == a.DataType).Select(a => new AttributeFormatScan(a)).ToList();
        foreach (var record in Enumerate(Table.GetAllRecords()))
        {
            scans.ForEach(scan => scan.Scan(record.get_Value(scan.Attribute)));
        }

        scans.ForEach(scan => scan.UpdateAttributeFormat());
    }

    private IList<IFieldDefinition> CreateFields(out IDictionary<string, IAttribute> fieldMap)
    {
        var names = new SimpleFieldMap();
        var usedNames = new HashSet<string>(ReservedFieldNames, StringComparer.OrdinalIgnoreCase);
        var fields = new List<IFieldDefinition>();
        var attributes = GetLeafAttributes();
        for (var i = 0; i < attributes.Count; i++)
        {
            var attribute = attributes[i];
            var name = AttributeToken.IsMatch(attribute.Name) ? MelvolinWorkspace.ValidateName(attribute.Name, "f_") : $"f_{i + 1}";
            var validatedName = name;
            for (var counter = 2; !usedNames.Add(validatedName); counter++)
            {
                validatedName = $"{name}_{counter}";
            }

            names.Add(validatedName, attribute);
            fields.Add(new SimpleFieldDefinition
            {
                FieldName = validatedName,
                OriginalName = attribute.Name,
                FieldType = attribute.DataType switch
                {
                    "DOUBLE" => FieldType.Double,
                    "INTEGER" => FieldType.Integer,
                    _ => FieldType.Text
                },
                FieldIndex = i,
                FieldFormat = attribute.Format
            });
        }

        fieldMap = fields.ToDictionary(field => field.FieldName, field => names.GetAttribute(field.FieldName));
        if (GeometryType.Point == GeometryDefinition?.GeometryType)
        {
            fields.Add(new SimpleFieldDefinition
            {
                FieldName = "SHAPE", OriginalName = "SHAPE", FieldType = FieldType.Geometry, FieldIndex = -1,
                IsShapeField = true
            });
        }

        return fields;
    }

    private static IEnumerable<IMelvolinRecord> ReadAll(SimpleRecord records)
    {
        while (records.MoveNext())
        {
            yield return records;
        }
    }

    private static string ToLine(IEnumerable<string> cells, SimpleImportFileDefinition options)
    {
        var quote = options.ImportQuote ?? string.Empty;
        return string.Join(options.ImportDelimiter, cells.Select(cell =>
            0 < quote.Length && (cell.Contains(options.ImportDelimiter) || cell.Contains(quote))
                ? quote + cell.Replace(quote, quote + quote) + quote
                : cell));
    }

    private SimpleRecordCache CreateRecordCache()
    {
        var cache = new SimpleRecordCache(RecordCount);
        var idAttribute = IdentifierAttribute;
        foreach (var record in Enumerate(Table.GetAllRecords()))
        {
            if (TryGetId(record, idAttribute, out var id) && !cache.ContainsObjectId(id))
            {
                cache.Add(id, id);
            }
        }

        return cache;
    }

    private IDictionary<long, IRecord> FindRecords(IRecordIterator records, ICollection<long> objectIds,
        IAttribute idAttribute)
    {
        // While connected, the records hold the cache's ids, not the object ids.
        var objectIdsById = new Dictionary<long, long>();
        foreach (var objectId in objectIds)
        {
            var known = null != _recordCache && _recordCache.ContainsObjectId(objectId);
            objectIdsById[known ? _recordCache.GetId(objectId) : objectId] = objectId;
        }

        var found = new Dictionary<long, IRecord>();
        foreach (var record in Enumerate(records))
        {
            if (TryGetId(record, idAttribute, out var id) && objectIdsById.TryGetValue(id, out var objectId))
            {
                found[objectId] = record;
            }
        }

        return found;
    }

    private List<IAttribute> GetLeafAttributes()
    {
        return GetLeafAttributes(Table);
    }

    private static List<IAttribute> GetLeafAttributes(AxTable.ITable table)
    {
        var iterator = table.GetAllLeafAttributes();
        var attributes = new List<IAttribute>();
        if (iterator.Start())
        {
            for (var i = 0; i < iterator.Count; i++)
            {
                if (iterator.MoveNext() is IAttribute attribute)
                {
                    attributes.Add(attribute);
                }
            }
        }

        return attributes;
    }

    private static IEnumerable<IRecord> Enumerate(IRecordIterator records)
    {
        if (records.Start())
        {
            for (var i = 0; i < records.Count; i++)
            {
                yield return records.MoveNext();
            }
        }
    }

    private static bool TryGetId(IRecord record, IAttribute idAttribute, out long id)
    {
        id = 0;
        var value = record.get_Value(idAttribute);
        return null != value &&
               long.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out id);
    }
}
