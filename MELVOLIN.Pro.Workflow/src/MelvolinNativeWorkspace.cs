/*
 * Opens or creates a File Geodatabase at a path and works on it as a feature workspace. It lists
 * table names, turns requested names into valid ones that do not collide, and creates tables and
 * point, polyline or polygon feature classes. Contract field definitions are mapped onto native
 * types, and an OBJECTID field is added at the front when the caller supplies none. Each created
 * table is returned wrapped in MelvolinNativeTable together with the native field list it was
 * built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Esri.FileGDB;
using MELVOLIN.Contracts;
using FieldType = Esri.FileGDB.FieldType;
using GeometryType = Esri.FileGDB.GeometryType;

namespace MELVOLIN.Pro.Workflow
{
	public class MelvolinNativeWorkspace : IFeatureWorkspace
	{
		private Geodatabase _geodatabase;

		// The path of the geodatabase.
		private readonly string _path;

		public MelvolinNativeWorkspace(string path)
		{
			// A path that is an existing directory is opened as a geodatabase; any other path
			// creates a new one.
			_geodatabase = System.IO.Directory.Exists(path) ? Geodatabase.Open(path) : Geodatabase.Create(path);
			_path = path;
		}

		public void Dispose()
		{
			if (_geodatabase != null)
			{
				_geodatabase.Close();
				_geodatabase.Dispose();
				_geodatabase = null;
			}
		}

		public IReadOnlyList<ITableDefinition> GetTableDefinitions()
		{
			var definitions = new HashSet<ITableDefinition>();

			// Get the ones in the root folder.
			var tableList = GetChildDatasets("\\");
			foreach (var tableName in tableList)
			{
				// Removing every backslash turns a root path such as \Parcels into Parcels.
				var shortName = tableName.Replace("\\", string.Empty);
				definitions.Add(new MelvolinTableDefinition(shortName));
			}

			// Get the tables in the feature datasets.
			// Contains a "normal" hierarchy of feature datasets and feature classes.
			var featureDatasets = GetChildDatasets("\\", "Feature Dataset");
			foreach (var featureDataset in featureDatasets)
			{
				var fdTableList = GetChildDatasets(featureDataset);
				foreach (var fdTableName in fdTableList)
				{
					// For a feature dataset \Roads with a child \Roads\Lines, the parent prefix is
					// cut off and the remaining backslash dropped, giving Lines. Names are
					// therefore flat, without the dataset part.
					var shortName = fdTableName.Remove(0, featureDataset.Length).Replace("\\", string.Empty);
					definitions.Add(new MelvolinTableDefinition(shortName));
				}
			}

			// Give the result
			return definitions.ToArray();
		}

	    /// <summary>
	    /// Because this is an iterator, the library call runs only when the result is first
	    /// enumerated.
	    /// </summary>
	    private IEnumerable<string> GetChildDatasets(string parentItem, string datasetType = "")
	    {
	        foreach (var datasetPath in _geodatabase.GetChildDatasets(parentItem, datasetType))
	        {
	            yield return datasetPath;
	        }
	    }

		public ITable CreateTable(string tableName, IList<IFieldDefinition> fieldDefinitions)
		{
			var createdOidField = false;

			// Create native field definitions.
			var fieldDefinitionList = new List<FieldDef>(fieldDefinitions.Count);
			foreach (var fieldDefinition in fieldDefinitions)
			{
				var fieldDef = new FieldDef();
				fieldDef.Name = fieldDefinition.FieldName;
				fieldDef.Alias = fieldDefinition.OriginalName;
				
				// Only OID, Date, Integer and Double get their own native type; every other
				// contract type becomes a string field of the workspace's text length.
				switch (fieldDefinition.FieldType)
				{
					case MELVOLIN.Contracts.FieldType.OID:
						fieldDef.Type = FieldType.FieldTypeOID;
						createdOidField = true;
						break;
					case MELVOLIN.Contracts.FieldType.Date:
						fieldDef.Type = FieldType.FieldTypeDate;
						break;
					case MELVOLIN.Contracts.FieldType.Integer:
						fieldDef.Type = FieldType.FieldTypeInteger;
						break;
					case MELVOLIN.Contracts.FieldType.Double:
						fieldDef.Type = FieldType.FieldTypeDouble;
						break;
					default:
						fieldDef.Type = FieldType.FieldTypeString;
						fieldDef.Length = MelvolinWorkspace.TextFieldLength;
						break;
				}

				fieldDefinitionList.Add(fieldDef);
			}

			// If we didn't create an OID field above, this table requires an OID field in the native workspace.
			if (!createdOidField)
			{
				var oidField = new FieldDef();
				oidField.Name = "OBJECTID";
				oidField.Type = FieldType.FieldTypeOID;
				// The added OBJECTID goes first, so the OID is at index 0, as MelvolinNativeTable
				// assumes.
				fieldDefinitionList.Insert(0, oidField);
			}
			
			// The table wrapper keeps this same list, so its row buffers know each field's native
			// type, including any added OBJECTID.
			var nativeTable = _geodatabase.CreateTable(tableName, fieldDefinitionList.ToArray(), string.Empty);
			return new MelvolinNativeTable(nativeTable, _path, tableName, fieldDefinitionList);
		}

		/// <summary>
		/// Builds a name of letters, digits and underscores that starts with a letter and is not in
		/// use, and returns true if it differs from the input. For example, "2 roads" becomes
		/// "2_roads", then "T2_roads"; if that name exists, "T2_roads_2" is tried, then
		/// "T2_roads_3", and so on.
		/// </summary>
		public bool ValidateTableName(string tableName, out string validatedTableName)
		{
            if (string.IsNullOrEmpty(tableName))
            {
                validatedTableName = string.Empty;
            }
            else
            {
                validatedTableName = tableName;
            }

			//Make sure the name contains only valid characters.
			Regex invalidCharacter = new Regex("[^A-Za-z0-9]");
			validatedTableName = invalidCharacter.Replace(validatedTableName, "_");

			// Make sure the string doesn't start with a number.
            if (string.IsNullOrEmpty(validatedTableName))
            {
                // An empty or null name becomes T, so the returned name is never empty.
                validatedTableName = "T";
            }
            else
            {
                Regex nonLetter = new Regex("[^A-Za-z]");
                var firstCharacter = validatedTableName.Substring(0, 1);
                if (nonLetter.IsMatch(firstCharacter))
                {
                    validatedTableName = $"T{validatedTableName}";
                }
            }

			var originalTableName = validatedTableName;
			int index = 2;
			// Each check re-reads all table definitions from the geodatabase, and matching ignores
			// case, so Roads collides with an existing ROADS.
			while (TableNameExists(validatedTableName))
			{
				validatedTableName = $"{originalTableName}_{index}";
				index++;
			}

			// See if the name was changed.
			return String.Compare(tableName, validatedTableName, StringComparison.Ordinal) != 0;
		}

		/// <summary>
		/// Cleans field names the same way as table names, but with the prefix F and no check
		/// against existing fields. OBJECTID and Shape, in any letter case, get _2 appended so they
		/// cannot clash with the fields this workspace adds itself. For example, "shape" becomes
		/// "shape_2" and "1st" becomes "F1st".
		/// </summary>
		public bool ValidateFieldName(string fieldName, out string validatedFieldName)
		{
            if (string.IsNullOrEmpty(fieldName))
            {
                validatedFieldName = string.Empty;
            }
            else
            {
                validatedFieldName = fieldName;
            }

			//Make sure the name contains only valid characters.
			Regex invalidCharacter = new Regex("[^A-Za-z0-9]");
			validatedFieldName = invalidCharacter.Replace(validatedFieldName, "_");
            // Make sure the string doesn't start with a number.
            if (string.IsNullOrEmpty(validatedFieldName))
            {
                validatedFieldName = "F";
            }
            else
            {
                Regex nonLetter = new Regex("[^A-Za-z]");
                var firstCharacter = validatedFieldName.Substring(0, 1);
                if (nonLetter.IsMatch(firstCharacter))
                {
                    validatedFieldName = $"F{validatedFieldName}";
                }
            }

            if (String.Compare(validatedFieldName, "OBJECTID", StringComparison.OrdinalIgnoreCase) == 0)
			{
				validatedFieldName = $"{validatedFieldName}_2";
			}

			if (String.Compare(validatedFieldName, MelvolinNativeRowBuffer.ShapeFieldName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				validatedFieldName = $"{validatedFieldName}_2";
			}

			// See if the name was changed.
			return String.Compare(fieldName, validatedFieldName, StringComparison.Ordinal) != 0;
		}

		/// <summary>
		/// Returns true on a case-insensitive match against any table name, whether it sits at the
		/// root or in a feature dataset.
		/// </summary>
		private bool TableNameExists(string tableName)
		{
			var tableDefinitions = GetTableDefinitions();
			foreach (var tableDefinition in tableDefinitions)
			{
				var shortName = tableDefinition.TableName;
				if (String.Compare(shortName, tableName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Builds the same attribute fields as CreateTable, skipping fields marked as shape, then
		/// adds its own Shape field at index 1, right after the first field. That first field is
		/// the added OBJECTID when the caller gave no OID field. An unknown spatial reference
		/// returns null and creates nothing.
		/// </summary>
		public IFeatureClass CreateFeatureClass(string tableName, IList<IFieldDefinition> fieldDefinitions, IGeometryDefinition geometryDefinition)
		{
			// Create native field definitions.
			var createdOidField = false;
			var fieldDefinitionList = new List<FieldDef>(fieldDefinitions.Count);
			foreach (var fieldDefinition in fieldDefinitions)
			{
				if (!fieldDefinition.IsShapeField)
				{
					var fieldDef = new FieldDef();
					fieldDef.Name = fieldDefinition.FieldName;
					fieldDef.Alias = fieldDefinition.OriginalName;

					switch (fieldDefinition.FieldType)
					{
						case MELVOLIN.Contracts.FieldType.OID:
							fieldDef.Type = FieldType.FieldTypeOID;
							createdOidField = true;
							break;
						case MELVOLIN.Contracts.FieldType.Date:
							fieldDef.Type = FieldType.FieldTypeDate;
							break;
						case MELVOLIN.Contracts.FieldType.Integer:
							fieldDef.Type = FieldType.FieldTypeInteger;
							break;
						case MELVOLIN.Contracts.FieldType.Double:
							fieldDef.Type = FieldType.FieldTypeDouble;
							break;
						default:
							fieldDef.Type = FieldType.FieldTypeString;
							fieldDef.Length = MelvolinWorkspace.TextFieldLength;
							break;
					}

					fieldDefinitionList.Add(fieldDef);
				}
			}

			// If we didn't create an OID field above, this table requires an OID field in the native workspace.
			if (!createdOidField)
			{
				var oidField = new FieldDef();
				oidField.Name = "OBJECTID";
				oidField.Type = FieldType.FieldTypeOID;
				fieldDefinitionList.Insert(0, oidField);
			}

			// Build the geometry.
			var shapeFieldDef = new FieldDef();
			shapeFieldDef.Name = MelvolinNativeRowBuffer.ShapeFieldName;
			shapeFieldDef.Type = FieldType.FieldTypeGeometry;
			var geometryDef = new GeometryDef();

			// A geometry type outside these three cases leaves geometryType unset.
			switch (geometryDefinition.GeometryType)
			{
				case MELVOLIN.Contracts.GeometryType.Point:
					geometryDef.geometryType = GeometryType.GeometryPoint;
					break;
				case MELVOLIN.Contracts.GeometryType.Polyline:
					geometryDef.geometryType = GeometryType.GeometryPolyline;
					break;
				case MELVOLIN.Contracts.GeometryType.Polygon:
					geometryDef.geometryType = GeometryType.GeometryPolygon;
					break;
			}

			var spatialReference = MelvolinNativeSpatialReferenceEnvironment.GetSpatialReference(geometryDefinition.SpatialReference.Wkid);
			if (spatialReference != null)
			{
                geometryDef.spatialReference = spatialReference;
				shapeFieldDef.geometryDef = geometryDef;

				if (0 < fieldDefinitionList.Count)
				{
					// Index 1 keeps the first field in front; for example, [OBJECTID, NAME]
					// becomes [OBJECTID, Shape, NAME].
					fieldDefinitionList.Insert(1, shapeFieldDef);
				}
				else
				{
					fieldDefinitionList.Add(shapeFieldDef);
				}
			}
			else
			{
				// An unknown spatial reference gives no feature class.
				return null;
			}

			var nativeTable = _geodatabase.CreateTable(tableName, fieldDefinitionList.ToArray(), string.Empty);
			// The list passed on includes the Shape field, so the row buffer caches its type as
			// well.
			return new MelvolinNativeTable(nativeTable, _path, tableName, fieldDefinitionList);
		}
	}
}
