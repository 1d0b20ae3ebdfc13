using System.Collections.Generic;
using ArcGIS.Desktop.Mapping;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// The fields of a dataset with the tab attributes that hold their values, in the order they
    /// were added.
    /// </summary>
    public class MelvolinFieldMapping
    {
        private readonly List<KeyValuePair<FieldDescription, IMelvolinAttribute>> _entries =
            new List<KeyValuePair<FieldDescription, IMelvolinAttribute>>();

        internal void AddField(FieldDescription fieldDescription, IMelvolinAttribute attribute)
        {
            _entries.Add(new KeyValuePair<FieldDescription, IMelvolinAttribute>(fieldDescription, attribute));
        }

        internal IEnumerable<KeyValuePair<FieldDescription, IMelvolinAttribute>> Entries => _entries;
    }
}
