/*
 * Writes field values and point geometry into one File Geodatabase row. The constructor caches
 * each defined field's native type by name, so Set can pick a typed setter without asking the row
 * again. One point shape buffer and one point are allocated once and refilled on every SetPoint.
 * The buffer owns the row and disposes it on Dispose.
 */
using System;
using System.Collections.Generic;
using Esri.FileGDB;
using MELVOLIN.Contracts;
using FieldType = Esri.FileGDB.FieldType;

namespace MELVOLIN.Pro.Workflow
{
	public class MelvolinNativeRowBuffer : IRowBuffer
	{
        private Row _row;
		private readonly PointShapeBuffer _pointShapeBuffer;
		private readonly Point _point;
		private readonly IDictionary<string, FieldType> _fieldTypes;

        internal const string ShapeFieldName = "Shape";

		public MelvolinNativeRowBuffer(Row row, IEnumerable<FieldDef> fieldDefinitions)
		{
            _row = row;
			_pointShapeBuffer = new PointShapeBuffer();
            _pointShapeBuffer.Setup(ShapeType.ShapePoint);
			_point = new Point();
            _fieldTypes = new Dictionary<string, FieldType>();
			// Duplicate field names throw here, because Dictionary.Add rejects a key that is
			// already present.
			foreach (var field in fieldDefinitions)
			{
				_fieldTypes.Add(field.Name, _row.FieldInformation.GetFieldType(field.Name));
			}
		}

		public void Dispose()
		{
			if (_row != null)
			{
				_row.Dispose();
                _row = null;
			}
		}

		public void Set(string fieldName, object value)
		{
			// Null and DBNull both clear the field before any type lookup, so a null value is
			// accepted even for a name missing from the cache.
			if (value == null || DBNull.Value.Equals(value))
			{
                _row.SetNull(fieldName);
				return;
			}

			// A name that is not in the field definitions throws KeyNotFoundException.
			var fieldType = _fieldTypes[fieldName];

			switch (fieldType)
			{
				case FieldType.FieldTypeDate:
                    var date = (DateTime)value;
                    _row.SetDate(fieldName, date);
					break;
				case FieldType.FieldTypeInteger:
					// A value that cannot be converted, such as the string "abc", is stored as
					// Int32.MinValue instead of failing the row.
					var integer = Int32.MinValue;
					try
					{
                        integer = Convert.ToInt32(value);
					}
					catch
					{
						integer = Int32.MinValue;
					}
                    _row.SetInteger(fieldName, integer);
					break;
				case FieldType.FieldTypeDouble:
                    _row.SetDouble(fieldName, (double)value);
					break;
			    // Every other field type is written as text. A non-string value gives null from
			    // the as cast and so clears the field. A string longer than the workspace's text
			    // field length is cut to that length.
			    default:
			        var text = value as string;
			        if (!String.IsNullOrEmpty(text))
			        {
			            if (MelvolinWorkspace.TextFieldLength < text.Length)
			            {
			                text = text.Substring(0, MelvolinWorkspace.TextFieldLength);
			            }

			            _row.SetString(fieldName, text);
			        }
			        else
			        {
			            _row.SetNull(fieldName);
			        }
					break;
			}
		}

		public void SetNullGeometry()
		{
			_row.SetNull(ShapeFieldName);
		}

		public void SetPoint(double x, double y)
		{
			_point.x = x;
			_point.y = y;
			_pointShapeBuffer.point = _point;
            _row.SetGeometry(_pointShapeBuffer);
		}
	}
}
