using System.Collections.ObjectModel;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// A kind of data source, such as Open311, with the table sources offered for it.
    /// </summary>
    public class MelvolinDatasourceType
    {
        public string Name { get; set; }

        public ObservableCollection<MelvolinTablesource> TableSources { get; } = new ObservableCollection<MelvolinTablesource>();
    }
}
