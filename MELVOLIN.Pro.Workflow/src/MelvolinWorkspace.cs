/*
 * Wraps one file geodatabase for an export. The constructor opens an existing folder at the given
 * path or creates a new geodatabase there, and the instance owns that Geodatabase until Dispose.
 * The exporter first calls ValidateTableName, which cleans the name through ValidateName and
 * appends a counter while a table or feature class of that name exists. It then calls CreateTable
 * or CreateFeatureClass, which build the schema with SchemaBuilder from the contract field
 * definitions via CreateAdditionalFields and reopen the result as a MelvolinTable. Static helpers
 * compare tables by workspace connection string and name, and find standalone tables in the active
 * map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ArcGIS.Core.Data.DDL;
using ArcGIS.Desktop.Catalog;
using ArcGIS.Desktop.Core;
using ArcGIS.Desktop.Framework.Threading.Tasks;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.Contracts;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Desktop.Core.Geoprocessing;
using FieldDescription = ArcGIS.Core.Data.DDL.FieldDescription;
using FieldType = ArcGIS.Core.Data.FieldType;
using GeometryType = ArcGIS.Core.Geometry.GeometryType;

namespace MELVOLIN.Pro.Workflow
{
    public partial class MelvolinWorkspace : IWorkspace, IDisposable
    {
        /// <summary>
        /// Besides the folder check in the constructor, CreateTable_org passes this path to the
        /// geoprocessing tools as their workspace.
        /// </summary>
        private readonly string _path;
        /// <summary>
        /// This field is set to null by Dispose, and the schema and lookup methods all read it, so
        /// the workspace must not be used after it is disposed.
        /// </summary>
        private Geodatabase _geodatabase;

        /// <summary>
        /// Every text column is created with this length, whatever the source data holds.
        /// </summary>
        public const int TextFieldLength = 9999;

        public MelvolinWorkspace(string path)
        {
            _path = path;

            // path must be absolute, because System.Uri throws UriFormatException for a relative
            // one.
            var connector = new FileGeodatabaseConnectionPath(new System.Uri(path));
            // Any existing folder is opened as an existing geodatabase, and any other path makes
            // SchemaBuilder create a new geodatabase there.
            if (Directory.Exists(_path))
            {
                _geodatabase = new Geodatabase(connector);
                return;
            }
            
            // must use schema builder to create  https://github.com/Esri/arcgis-pro-sdk/wiki/ProConcepts-Geodatabase#creating-a-file-geodatabase
            _geodatabase = SchemaBuilder.CreateGeodatabase(connector);
        }

        /// <summary>
        /// Gets the default geodatabase for the project and returns null if no default is set.
        /// </summary>
        private Geodatabase GetProjectDefaultGeodatabase()
        {
            // we cannot write a project geodatabase to Database Servers. this is verified when the user browse to the server.
            foreach (GDBProjectItem projectItem in Project.Current.GetItems<GDBProjectItem>())
            {
                // Only the project's default item counts. Its datastore is skipped when it is an
                // UnknownDatastore, and any other datastore that is not a Geodatabase gives null
                // through the as cast.
                if (projectItem.IsDefault)
                {
                    using (var datastore = projectItem.GetDatastore())
                    {
                        if (datastore is UnknownDatastore)
                        {
                            continue;
                        }

                        return datastore as Geodatabase;
                    }
                }
            }

            // can't find a good a geodatabase, return null and use other means to figure out output
            return null;
        }

        public IReadOnlyList<ITableDefinition> GetTableDefinitions()
        {
            // Only the names are carried over: each definition becomes a MelvolinTableDefinition
            // built from GetName.
            var tableDefinitions = _geodatabase.GetDefinitions<TableDefinition>();
            var result = new List<ITableDefinition>(tableDefinitions.Count);
            foreach (var tableDefinition in tableDefinitions)
            {
                // NOTE: This type is a redundant type
                result.Add(new MelvolinTableDefinition(tableDefinition.GetName()));
            }

            return result;
        }

        public IFeatureClass CreateFeatureClass(string featureClassName, 
            IList<IFieldDefinition> fieldDefinitions,
            IGeometryDefinition geometryDefinition)
        {
            // convert the geometry type
            var geomType = GeometryType.Unknown;
            // Point, polyline and polygon map one to one. Any other contract geometry type stays
            // Unknown, and the method then returns null at its end without touching the
            // geodatabase.
            switch (geometryDefinition.GeometryType)
            {
                case Contracts.GeometryType.Point:
                    geomType = GeometryType.Point;
                    break;
                case Contracts.GeometryType.Polyline:
                    geomType = GeometryType.Polyline;
                    break;
                case Contracts.GeometryType.Polygon:
                    geomType = GeometryType.Polygon;
                    break;
            }

            // create args
            if (geomType != GeometryType.Unknown)
            {
                // geometryDefinition.SpatialReference must be set, and its WKID alone determines
                // the spatial reference of the shape.
                var wkid = geometryDefinition.SpatialReference.Wkid;
                var shapeDescription = CreateShapeField(geomType, wkid);
                if (shapeDescription != null)
                {
                    // The first build holds only the ObjectID and the shape. The attribute fields
                    // are added in a second Modify and Build pass below.
                    var fields = new List<FieldDescription>();

                    // pro requires that you create an ObjectID field
                    var objectIdField = FieldDescription.CreateObjectIDField();
                    fields.Add(objectIdField);

                    var featureClassDescription = new FeatureClassDescription(
                        featureClassName, fields, shapeDescription);

                    // feature class does not exist - create it
                    SchemaBuilder schemaBuilder = null;
                    bool success = false;
                    try
                    {
                        schemaBuilder = new SchemaBuilder(_geodatabase);
                        schemaBuilder.Create(featureClassDescription);
                        // Build returns false when the schema change fails. That case and a thrown
                        // exception both lead to a null result.
                        success = schemaBuilder.Build();
                    }
                    catch (Exception ex)
                    {
                        var errorList = schemaBuilder?.ErrorMessages;
                        return null;
                    }

                    if (!success)
                    {
                        var errorList = schemaBuilder.ErrorMessages;
                        return null;
                    }

                    // add additional fields if needed
                    if (fieldDefinitions != null)
                    {
                        // The definition is read back from the geodatabase, so the modified
                        // description keeps the ObjectID and shape exactly as they were created
                        // and appends only the contract fields.
                        var createdDescription = new FeatureClassDescription(_geodatabase.GetDefinition<FeatureClassDefinition>(featureClassName));
                        var additionalFields = CreateAdditionalFields(fieldDefinitions);
                        var allFields = new List<FieldDescription>(createdDescription.FieldDescriptions);
                        allFields.AddRange(additionalFields);

                        var modifiedDescription = new FeatureClassDescription(createdDescription.Name, allFields, createdDescription.ShapeDescription);
                        // The same SchemaBuilder queues the modification, and the second Build
                        // applies it. A failure there also returns null.
                        schemaBuilder.Modify(modifiedDescription);
                        if (!schemaBuilder.Build())
                        {
                            var errorList = schemaBuilder.ErrorMessages;
                            return null;
                        }
                    }

                    return new MelvolinTable(_geodatabase.OpenDataset<Table>(featureClassName), featureClassName);
                }
            }

            return null;
        }

        public ITable CreateTable(string tableName, 
            IList<IFieldDefinition> fieldDefinitions)
        {
            // pro requires that you create an ObjectID field
            var fields = new List<FieldDescription>();
            var objectIdField = FieldDescription.CreateObjectIDField();
            fields.Add(objectIdField);

            // Unlike CreateFeatureClass, the attribute fields join the ObjectID in a single Create
            // and Build.
            if (fieldDefinitions != null)
            {
                var additionalFields = CreateAdditionalFields(fieldDefinitions);
                fields.AddRange(additionalFields);
            }

            var tableDescription = new TableDescription(tableName, fields);

            SchemaBuilder schemaBuilder = null;
            var success = false;
            try
            {
                schemaBuilder = new SchemaBuilder(_geodatabase);
                schemaBuilder.Create(tableDescription);
                success = schemaBuilder.Build();
            }
            catch (Exception ex)
            {
                var errorList = schemaBuilder?.ErrorMessages;
                return null;
            }

            if (!success)
            {
                var errorList = schemaBuilder.ErrorMessages;
            }

            return new MelvolinTable(_geodatabase.OpenDataset<Table>(tableName), tableName);
        }

        /// <summary>
        /// Builds the table with geoprocessing tools instead of SchemaBuilder: first CreateTable,
        /// then one AddField call per field. Each call is waited on through .Result, so the tools
        /// run one after another on the calling thread. Every field becomes TEXT of length
        /// TextFieldLength, whatever its contract type, RelativeRow fields are skipped, and a
        /// cancelled or failed tool run returns null.
        /// </summary>
        public ITable CreateTable_org(string tableName, IList<IFieldDefinition> fieldDefinitions)
        {
            // NOTE: can only use one thread because FGDB API is not thread safe! 

            // create the table
            var args = Geoprocessing.MakeValueArray(_path, tableName);
            var result = Geoprocessing.ExecuteToolAsync("management.CreateTable", args).Result;

            // early closeout - cancelled or failed
            if (result.IsCanceled || result.IsFailed)
            {
                return null;
            }

            // create the fields
            var table = Path.Combine(_path, tableName);
            foreach (var fieldDefinition in fieldDefinitions)
            {
                // OID field is automatically created
                var fieldIndex = fieldDefinition.FieldIndex;
                if (fieldDefinition.FieldType == Contracts.FieldType.RelativeRow)
                {
                    continue;
                }

                // create args
                args = Geoprocessing.MakeValueArray(table, fieldDefinition.FieldName, "TEXT", String.Empty, String.Empty, TextFieldLength);
                result = Geoprocessing.ExecuteToolAsync("management.AddField", args).Result;

                // early closeout - cancelled or failed
                if (result.IsCanceled || result.IsFailed)
                {
                    return null;
                }
            }

            // return the new table. this is returned despite there being no shape field.
            return new MelvolinTable(_geodatabase.OpenDataset<Table>(tableName), tableName);            
        }

        private IEnumerable<FieldDescription> CreateAdditionalFields(IList<IFieldDefinition> fieldDefinitions)
        {
            var additionalFields = new List<FieldDescription>();
            if (fieldDefinitions != null)
            {
                foreach (var field in fieldDefinitions)
                {
                    // Shape and RelativeRow fields get no column here. The shape comes from the
                    // ShapeDescription, and RelativeRow fields are skipped again when rows are
                    // written.
                    if (field.FieldType == Contracts.FieldType.RelativeRow || field.IsShapeField)
                    {
                        continue;
                    }

                    var fieldType = field.FieldType;
                    var fieldName = field.FieldName;

                    // be very wary of string fields!
                    if (fieldType == Contracts.FieldType.Text)
                    {
                        // Text columns are sized to TextFieldLength, so strings of up to 9999
                        // characters fit. The alias repeats the name.
                        var textFieldDescription = FieldDescription.CreateStringField(fieldName, TextFieldLength);

                        // alias
                        textFieldDescription.AliasName = fieldName;

                        additionalFields.Add(textFieldDescription);
                    }
                    else
                    {
                        // The cast keeps the numeric value of the contract enum. Each non-text
                        // contract FieldType must therefore have the same number as the ArcGIS
                        // FieldType it stands for.
                        var fieldTypeProSdk = (FieldType)fieldType;
                        var fieldTypeDescription = new FieldDescription(fieldName, fieldTypeProSdk);

                        // alias
                        fieldTypeDescription.AliasName = fieldName;

                        additionalFields.Add(fieldTypeDescription);
                    }
                }
            }

            return additionalFields;
        }

        private ShapeDescription CreateShapeField(GeometryType geomType, int wkid)
        {
            var spatialReference = CreateSpatialReference(wkid);
            return new ShapeDescription(geomType, spatialReference);
        }

        /// <summary>
        /// Counters start at 2 and are always appended to the cleaned name, so the tries run
        /// "t_9_sales", "t_9_sales_2", "t_9_sales_3" instead of stacking suffixes. Both tables and
        /// feature classes count as taken names, and the method always returns true.
        /// </summary>
        public bool ValidateTableName(string tableName, out string validatedTableName)
        {
            // create a valid name for the specified db type
            validatedTableName = ValidateName(tableName, "t_");

            // validate the new name as necessary
            var counter = 2;
            var nameBeforeValidation = validatedTableName;
            while (TableNameExists(validatedTableName))
            {
                validatedTableName = $"{nameBeforeValidation}_{counter}";
                counter++;
            }

            return true;
        }

        /// <summary>
        /// Field names get the "f_" prefix rule but no check against other names, so two source
        /// names that clean to the same text stay equal.
        /// </summary>
        public bool ValidateFieldName(string fieldName, out string validatedFieldName)
        {
            // create a valid name for the specified db type
            validatedFieldName = ValidateName(fieldName, "f_");
            return true;
        }

        public static string ValidateName(string name, string prefix)
        {
            // can't start with a number problem found in sharing tables. expose?        
            var leadingNonLetter = "^(?=[^a-zA-Z])";
            // Every character other than a letter or digit becomes "_".
            var invalidCharacter = "[^a-zA-Z0-9]";

            // The prefix goes in front of a name that starts with another character than a
            // letter. For example "9abc" becomes "t_9abc". An empty name stays empty.
            name = Regex.Replace(name, leadingNonLetter, prefix);
            // Only ASCII letters and digits count, so "Straße" becomes "Stra_e", and "_x" with the
            // prefix "t_" gives "t__x". This step runs after the prefix is added, so a prefix may
            // hold only letters, digits and "_" if it is to survive unchanged.
            name = Regex.Replace(name, invalidCharacter, "_");

            return name;
        }

        private bool TableNameExists(string tableName)
        {
            if (TableExists(tableName))
            {
                return true;
            }

            if (FeatureClassExists(tableName))
            {
                return true;
            }

            return false;
        }

        public bool TableExists(string tableName)
        {
            // GetDefinition throws when no dataset of that name and type is found. Any exception,
            // whatever its cause, is read as the dataset being absent.
            try
            {
                using (var tableDefinition = _geodatabase.GetDefinition<TableDefinition>(tableName))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public bool FeatureClassExists(string featureClassName)
        {
            try
            {
                using (var featureClassDef = _geodatabase.GetDefinition<FeatureClassDefinition>(featureClassName))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds an insert template with DBNull for each editable field, keyed by field name.
        /// Fields that the definition marks as not editable are left out.
        /// </summary>
        public static Dictionary<string, object> CreateAttributesTemplate(Table table)
        {
            var attribValues = new Dictionary<string, object>();
            var definition = table.GetDefinition();
            var fields = definition.GetFields();

            foreach (var field in fields)
            {
                if (!field.IsEditable)
                {
                    continue;
                }

                // set to dbnull for all field types
                attribValues.Add(field.Name, DBNull.Value);
            }

            return attribValues;
        }

        public static StandaloneTable FindStandaloneTable(ITable table)
        {
            if (MapView.Active?.Map == null)
            {
                return null;
            }

            foreach (var standaloneTable in MapView.Active.Map.StandaloneTables)
            {
                // Each map table is wrapped only for this comparison, and the wrapper is disposed
                // after each check. AreEqual matches on workspace connection string and table
                // name, and the first match in map order is returned.
                using (var melvolinOtherTable = new MelvolinTable(standaloneTable.GetTable(), standaloneTable.Name))
                {
                    if (AreEqual(table, melvolinOtherTable))
                    {
                        return standaloneTable;
                    }
                }
            }

            return null;
        }

        public static StandaloneTable FindStandaloneTable(string connectionString)
        {
            if (MapView.Active?.Map == null)
            {
                return null;
            }

            foreach (var standaloneTable in MapView.Active.Map.StandaloneTables)
            {
                using (var table = standaloneTable.GetTable())
                using (var datastore = table.GetDatastore())
                {
                    // Only the datastore connection string is compared. Any standalone table from
                    // that workspace matches, and the first one in map order is returned.
                    var otherConnectionString = datastore.GetConnectionString();
                    if (string.Compare(connectionString, otherConnectionString, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return standaloneTable;
                    }
                }
            }

            return null;
        }

        public static bool AreEqual(ITable table, ITable otherTable)
        {
            // Null on either side gives false, even when both are null. Otherwise the same
            // reference gives true, and different objects are equal when both the workspace
            // connection string and the table name match, ignoring case.
            if (table == null || otherTable == null)
            {
                return false;
            }

            if (table == otherTable)
            {
                return true;
            }

            var connectionString = table.WorkspaceConnectionString;
            var otherWorkspaceConnectionString = otherTable.WorkspaceConnectionString;
            if (string.Compare(connectionString, otherWorkspaceConnectionString, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            if (string.Compare(table.TableName, otherTable.TableName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            if (_geodatabase != null)
            {
                _geodatabase.Dispose();
                // Clearing the field makes a second Dispose call do nothing.
                _geodatabase = null;
            }
        }
    }
}
