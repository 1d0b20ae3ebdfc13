// Stand-in for the ArcGIS Pro host's maps (ArcGIS.Desktop.Mapping). No map view is open here.
// Layers and standalone tables show the rows of their table, keep a selection and describe their
// fields; the factories add a geodatabase's dataset to a map.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ArcGIS.Core.Data;

namespace ArcGIS.Desktop.Mapping
{
    public class MapView
    {
        /// <summary>
        /// The active map view; none without the host's window.
        /// </summary>
        public static MapView Active { get; }

        public Map Map { get; }

        /// <summary>
        /// The layers and tables selected in the contents pane.
        /// </summary>
        private List<MapMember> _selected = new List<MapMember>();

        public IReadOnlyList<Layer> GetSelectedLayers() => _selected.OfType<Layer>().ToList();

        public IReadOnlyList<StandaloneTable> GetSelectedStandaloneTables() => _selected.OfType<StandaloneTable>().ToList();

        public void SelectLayers(IReadOnlyCollection<Layer> layers) => _selected = layers.ToList<MapMember>();
    }

    public class Map
    {
        public string Name { get; }

        public IReadOnlyList<Layer> Layers { get; } = new List<Layer>();

        public IReadOnlyList<StandaloneTable> StandaloneTables { get; } = new List<StandaloneTable>();

        /// <summary>
        /// Opens the dataset that a path names inside its file geodatabase folder.
        /// </summary>
        internal static T OpenDataset<T>(Uri dataUri) where T : Table
        {
            var path = dataUri.LocalPath;
            using var geodatabase = new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(Path.GetDirectoryName(path))));
            return geodatabase.OpenDataset<T>(Path.GetFileName(path));
        }
    }

    public class LayerFactory
    {
        public static LayerFactory Instance { get; } = new LayerFactory();

        public FeatureLayer CreateFeatureLayer(Uri dataUri, Map map)
        {
            var featureClass = Map.OpenDataset<FeatureClass>(dataUri);
            var layer = new FeatureLayer(featureClass.GetName(), featureClass);
            ((List<Layer>)map.Layers).Add(layer);
            return layer;
        }
    }

    public class StandaloneTableFactory
    {
        public static StandaloneTableFactory Instance { get; } = new StandaloneTableFactory();

        public StandaloneTable CreateStandaloneTable(Uri dataUri, Map map)
        {
            var table = Map.OpenDataset<Table>(dataUri);
            var standaloneTable = new StandaloneTable(table.GetName(), table);
            ((List<StandaloneTable>)map.StandaloneTables).Add(standaloneTable);
            return standaloneTable;
        }
    }

    public enum ConnectionStatus
    {
        Connected,
        Unknown,
        BrokenWithKnownSource,
        BrokenWithUnknownSource
    }

    public enum SelectionCombinationMethod
    {
        New
    }

    /// <summary>
    /// A layer or table of a map: it shows the rows of its table and keeps a selection of them.
    /// </summary>
    public abstract class MapMember : INotifyPropertyChanged
    {
        private readonly Table _table;
        private string _name;
        private Selection _selection = new Selection(new long[0]);

        protected MapMember(string name, Table table)
        {
            _name = name;
            _table = table;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public ConnectionStatus ConnectionStatus => null == _table ? ConnectionStatus.BrokenWithUnknownSource : ConnectionStatus.Connected;

        public long SelectionCount => _selection.GetCount();

        public Selection GetSelection() => _selection;

        public List<FieldDescription> GetFieldDescriptions() =>
            _table.GetDefinition().GetFields().Select(f => new FieldDescription(f)).ToList();

        public RowCursor Search(QueryFilter queryFilter) => _table.Search(queryFilter);

        public void ClearSelection() => _selection = new Selection(new long[0]);

        /// <summary>
        /// Replaces the selection with the rows the filter selects.
        /// </summary>
        public Selection Select(QueryFilter queryFilter, SelectionCombinationMethod method = SelectionCombinationMethod.New) =>
            _selection = _table.Select(queryFilter);
    }

    public abstract class Layer : MapMember
    {
        protected Layer(string name, Table table) : base(name, table)
        {
        }
    }

    public class FeatureLayer : Layer
    {
        private readonly FeatureClass _featureClass;

        public FeatureLayer(string name, FeatureClass featureClass) : base(name, featureClass) => _featureClass = featureClass;

        public FeatureClass GetFeatureClass() => _featureClass;
    }

    /// <summary>
    /// A table of a map.
    /// </summary>
    public class StandaloneTable : MapMember
    {
        private readonly Table _table;

        public StandaloneTable(string name, Table table) : base(name, table)
        {
            _table = table;
        }

        public Table GetTable() => _table;

        public TableDefinition GetDefinition() => _table?.GetDefinition();
    }

    /// <summary>
    /// A field of a layer or table as the map shows it.
    /// </summary>
    public class FieldDescription
    {
        internal FieldDescription(Field field)
        {
            Name = field.Name;
            Alias = string.IsNullOrEmpty(field.AliasName) ? field.Name : field.AliasName;
            Type = field.FieldType;
        }

        public string Name { get; }

        public string Alias { get; }

        public FieldType Type { get; }
    }

    /// <summary>
    /// The object ids of rows, by the layer or table they belong to.
    /// </summary>
    public class SelectionSet
    {
        private readonly Dictionary<MapMember, List<long>> _objectIds;

        public SelectionSet(Dictionary<MapMember, List<long>> objectIds) => _objectIds = objectIds;

        public Dictionary<MapMember, List<long>> ToDictionary() =>
            _objectIds.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToList());
    }
}
