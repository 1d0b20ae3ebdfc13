// Stand-in for the ArcGIS Pro host's catalog items (ArcGIS.Desktop.Catalog).
using System;
using ArcGIS.Core.Data;
using ArcGIS.Desktop.Core;

namespace ArcGIS.Desktop.Catalog
{
    /// <summary>
    /// A file geodatabase of the project.
    /// </summary>
    public class GDBProjectItem : Item
    {
        private readonly string _path;

        public GDBProjectItem(string path, bool isDefault)
        {
            _path = path;
            IsDefault = isDefault;
        }

        public bool IsDefault { get; }

        public Datastore GetDatastore() => new Geodatabase(new FileGeodatabaseConnectionPath(new Uri(_path)));
    }
}
