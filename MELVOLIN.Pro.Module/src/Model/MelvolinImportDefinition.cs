using System.Collections.ObjectModel;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// How a delimited text file is read: its delimiter, whether its first line names the fields,
    /// and the fields. A read-only definition keeps its fields; an editable one takes those found
    /// in the file.
    /// </summary>
    internal class MelvolinImportDefinition
    {
        internal MelvolinImportDefinition(string name, string delimiter, bool hasHeader, bool isReadOnly = false)
        {
            Name = name;
            Delimiter = delimiter;
            HasHeader = hasHeader;
            IsReadOnly = isReadOnly;
        }

        public string Name { get; }

        public string Delimiter { get; set; }

        public bool HasHeader { get; set; }

        public bool IsReadOnly { get; }

        public ObservableCollection<MelvolinFieldDefinition> FieldDefinitions { get; } =
            new ObservableCollection<MelvolinFieldDefinition>();

        /// <summary>
        /// Reads the point of a record from its latitude and longitude fields.
        /// </summary>
        public ICoordinateExtractor CoordinateExtractor { get; set; }

        public IGeometryDefinition GeometryDefinition { get; set; }
    }
}
