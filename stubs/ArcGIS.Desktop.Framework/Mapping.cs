// Stand-in for the ArcGIS Pro host's maps (ArcGIS.Desktop.Mapping). No map view is open here.
using System.Collections.Generic;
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
    }

    public class Map
    {
        public IReadOnlyList<StandaloneTable> StandaloneTables { get; } = new List<StandaloneTable>();
    }

    /// <summary>
    /// A table of a map.
    /// </summary>
    public class StandaloneTable
    {
        private readonly Table _table;

        public StandaloneTable(string name, Table table)
        {
            Name = name;
            _table = table;
        }

        public string Name { get; }

        public Table GetTable() => _table;
    }
}
