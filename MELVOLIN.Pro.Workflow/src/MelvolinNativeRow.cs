/*
 * Adapts a File Geodatabase row to the contract's IRow. The wrapped Row is set from outside, so
 * one instance can be repointed from row to row. Each GetValue overload first returns null for a
 * null field. It then reads the field's declared type from the row's field information and calls
 * the matching typed getter. A type not listed in the switch also yields null.
 */
using Esri.FileGDB;
using MELVOLIN.Contracts;
using FieldType = Esri.FileGDB.FieldType;

namespace MELVOLIN.Pro.Workflow
{
	internal class MelvolinNativeRow : IRow
	{
		internal Row Row { get; set; }

		public long GetObjectId()
		{
			return Row.GetOID();
		}

		public object GetValue(string fieldName)
		{
			if (Row.IsNull(fieldName))
			{
				return null;
			}

			// OID and geometry are read without the field name, since a row has one object ID and
			// one shape. GUID and GlobalID fields both come back from GetGUID.
			switch (Row.FieldInformation.GetFieldType(fieldName))
			{
				case FieldType.FieldTypeOID:
					return Row.GetOID();
				case FieldType.FieldTypeGeometry:
					return Row.GetGeometry();
				case FieldType.FieldTypeBlob:
					return Row.GetBinary(fieldName);
				case FieldType.FieldTypeDate:
					return Row.GetDate(fieldName);
				case FieldType.FieldTypeDouble:
					return Row.GetDouble(fieldName);
				case FieldType.FieldTypeGUID:
					return Row.GetGUID(fieldName);
				case FieldType.FieldTypeGlobalID:
					return Row.GetGUID(fieldName);
				case FieldType.FieldTypeInteger:
					return Row.GetInteger(fieldName);
				case FieldType.FieldTypeRaster:
					return Row.GetRaster(fieldName);
				case FieldType.FieldTypeSingle:
					return Row.GetFloat(fieldName);
				case FieldType.FieldTypeSmallInteger:
					return Row.GetShort(fieldName);
				case FieldType.FieldTypeString:
					return Row.GetString(fieldName);
				case FieldType.FieldTypeXML:
					return Row.GetXML(fieldName);
			}

			return null;
		}

		/// <summary>
		/// Uses the same type mapping as the name-based overload, keyed by field position instead
		/// of name.
		/// </summary>
		public object GetValue(int fieldIndex)
		{
			if (Row.IsNull(fieldIndex))
			{
				return null;
			}
			
			switch (Row.FieldInformation.GetFieldType(fieldIndex))
			{
				case FieldType.FieldTypeOID:
					return Row.GetOID();
				case FieldType.FieldTypeGeometry:
					return Row.GetGeometry();
				case FieldType.FieldTypeBlob:
					return Row.GetBinary(fieldIndex);
				case FieldType.FieldTypeDate:
					return Row.GetDate(fieldIndex);
				case FieldType.FieldTypeDouble:
					return Row.GetDouble(fieldIndex);
				case FieldType.FieldTypeGUID:
					return Row.GetGUID(fieldIndex);
				case FieldType.FieldTypeGlobalID:
					return Row.GetGUID(fieldIndex);
				case FieldType.FieldTypeInteger:
					return Row.GetInteger(fieldIndex);
				case FieldType.FieldTypeRaster:
					return null;
				case FieldType.FieldTypeSingle:
					return Row.GetFloat(fieldIndex);
				case FieldType.FieldTypeSmallInteger:
					return Row.GetShort(fieldIndex);
				case FieldType.FieldTypeString:
					return Row.GetString(fieldIndex);
				case FieldType.FieldTypeXML:
					return Row.GetXML(fieldIndex);
			}

			return null;
		}
	}
}
