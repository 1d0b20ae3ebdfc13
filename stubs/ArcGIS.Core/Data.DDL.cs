// Stand-in for the ArcGIS Pro SDK's data definition language (ArcGIS.Core.Data.DDL): descriptions
// of tables, feature classes and fields, and the schema builder that applies them to a geodatabase.
using System.Collections.Generic;
using System.Linq;
using ArcGIS.Core.Geometry;

namespace ArcGIS.Core.Data.DDL
{
    public abstract class Description
    {
        public string Name { get; protected set; }
    }

    public class FieldDescription : Description
    {
        public FieldDescription(string name, FieldType fieldType)
        {
            Name = name;
            FieldType = fieldType;
        }

        internal FieldDescription(Field field) : this(field.Name, field.FieldType)
        {
            AliasName = field.AliasName;
            Length = field.Length;
        }

        public static FieldDescription CreateObjectIDField() => new FieldDescription("OBJECTID", FieldType.OID);

        public static FieldDescription CreateStringField(string name, int length) =>
            new FieldDescription(name, FieldType.String) { Length = length };

        public string AliasName { get; set; }

        public FieldType FieldType { get; }

        public int Length { get; set; }

        internal Field ToField() => new Field(Name, FieldType, Length, AliasName ?? Name);
    }

    /// <summary>
    /// The shape field of a feature class: its geometry type and spatial reference.
    /// </summary>
    public class ShapeDescription : Description
    {
        public ShapeDescription(GeometryType geometryType, SpatialReference spatialReference)
        {
            Name = "SHAPE";
            GeometryType = geometryType;
            SpatialReference = spatialReference;
        }

        public GeometryType GeometryType { get; }

        public SpatialReference SpatialReference { get; }
    }

    public class TableDescription : Description
    {
        public TableDescription(string name, IEnumerable<FieldDescription> fieldDescriptions)
        {
            Name = name;
            FieldDescriptions = fieldDescriptions.ToList();
        }

        public IReadOnlyList<FieldDescription> FieldDescriptions { get; }

        internal virtual TableDefinition ToDefinition() =>
            new TableDefinition(Name, FieldDescriptions.Select(f => f.ToField()).ToList());
    }

    public class FeatureClassDescription : TableDescription
    {
        public FeatureClassDescription(string name, IEnumerable<FieldDescription> fieldDescriptions,
            ShapeDescription shapeDescription) : base(name, fieldDescriptions)
        {
            ShapeDescription = shapeDescription;
        }

        /// <summary>
        /// Describes an existing feature class; its shape field is in the shape description only.
        /// </summary>
        public FeatureClassDescription(FeatureClassDefinition definition)
            : this(definition.GetName(),
                definition.GetFields().Where(f => f.FieldType != FieldType.Geometry).Select(f => new FieldDescription(f)),
                new ShapeDescription(definition.GetShapeType(), definition.GetSpatialReference()))
        {
        }

        public ShapeDescription ShapeDescription { get; }

        internal override TableDefinition ToDefinition() =>
            new FeatureClassDefinition(Name,
                FieldDescriptions.Select(f => f.ToField()).Append(new Field(ShapeDescription.Name, FieldType.Geometry, 0, ShapeDescription.Name)).ToList(),
                ShapeDescription.GeometryType, ShapeDescription.SpatialReference);
    }

    /// <summary>
    /// Collects create and modify operations and applies them, in order, on Build.
    /// </summary>
    public class SchemaBuilder
    {
        private readonly Geodatabase _geodatabase;
        private readonly List<(TableDescription Description, bool Create)> _operations = new List<(TableDescription, bool)>();
        private readonly List<string> _errorMessages = new List<string>();

        public SchemaBuilder(Geodatabase geodatabase) => _geodatabase = geodatabase;

        /// <summary>
        /// Creates the folder of a new, empty file geodatabase and opens it.
        /// </summary>
        public static Geodatabase CreateGeodatabase(FileGeodatabaseConnectionPath connectionPath) =>
            Geodatabase.Create(connectionPath);

        public IReadOnlyList<string> ErrorMessages => _errorMessages;

        public void Create(TableDescription description) => _operations.Add((description, true));

        public void Modify(TableDescription description) => _operations.Add((description, false));

        public bool Build()
        {
            _errorMessages.Clear();
            foreach (var (description, create) in _operations)
            {
                // Each operation changes only the in-memory tables kept by Geodatabase, where the
                // Pro SDK's schema builder changes the geodatabase on disk.
                var error = _geodatabase.Define(description.ToDefinition(), create);
                if (error != null)
                {
                    _errorMessages.Add($"{(create ? "Create" : "Modify")}\n{description.Name}\n{error}");
                }
            }

            _operations.Clear();
            return _errorMessages.Count == 0;
        }
    }
}
