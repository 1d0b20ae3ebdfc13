// Stand-in for the ArcGIS Pro host's project (ArcGIS.Desktop.Core): the open project and its items.
using System.Collections.Generic;
using System.Linq;

namespace ArcGIS.Desktop.Core
{
    /// <summary>
    /// An item of a project.
    /// </summary>
    public abstract class Item
    {
    }

    /// <summary>
    /// The project open in the host. Here no project file is open: it has no items, and its
    /// default geodatabase is unset until given.
    /// </summary>
    public class Project
    {
        private readonly List<Item> _items = new List<Item>();

        public static Project Current { get; } = new Project();

        public string DefaultGeodatabasePath { get; set; }

        public IEnumerable<T> GetItems<T>() where T : Item => _items.OfType<T>();
    }
}
