using System;
using System.Collections.Generic;
using ArcGIS.Core.Data;
using ArcGIS.Core.Geometry;
using ArcGIS.Core.Internal.Geometry;
using MELVOLIN.Contracts;
using FieldType = ArcGIS.Core.Data.FieldType;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// Cached position and type of one field, kept by field name in the field cache of
    /// MelvolinTable and read by MelvolinRowBuffer.
    /// </summary>
    public class MelvolinTableFieldDescription
    {
        /// <summary>
        /// Gets or sets the index of the field.
        /// </summary>
        public int FieldIdx { get; set; }

        /// <summary>
        /// Gets or sets the type of the field.
        /// </summary>
        public FieldType FieldType { get; set; }
    }

    /// <summary>
    /// Represents a row in an MELVOLIN table that can be modified.
    /// </summary>
    public class MelvolinRowBuffer : IRowBuffer
    {
        private RowBuffer _rowBuffer;
        private readonly IDictionary<string, MelvolinTableFieldDescription> _fieldTypes;
        private int _shapeFieldIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="MelvolinRowBuffer"/> class.
        /// </summary>
        /// <param name="rowBuffer">The row buffer.</param>
        /// <param name="fieldTypes">The field types.</param>
        /// <param name="shapeFieldIndex">The shape field index.</param>
        public MelvolinRowBuffer(RowBuffer rowBuffer, IDictionary<string, MelvolinTableFieldDescription> fieldTypes, int shapeFieldIndex = -1)
        {
            _rowBuffer = rowBuffer;
            _fieldTypes = fieldTypes;
            _shapeFieldIndex = shapeFieldIndex;
        }

        /// <summary>
        /// Sets the specified field name with its corresponding value in the row.
        /// </summary>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="value">The value.</param>
        public void Set(string fieldName, object value)
        {
            MelvolinTableFieldDescription fieldDescription = _fieldTypes[fieldName];
            int fieldIndex = fieldDescription.FieldIdx;
            // Fields with a negative index are skipped without an error.
            if (fieldIndex > -1)
                try
                {
                    _rowBuffer[fieldIndex] = value;
                }
                catch (Exception ex)
                {
                    string msg = String.Format(
                        Resources.WorkflowResources.TypeofGeodatabaseAttribute,
                        fieldName, fieldDescription.FieldType.ToString(), "\n\r");

                    // The field name and type are added to the message; the new exception keeps
                    // the original's inner exception, not the original itself.
                    throw new Exception($"{ex.Message}\n\r{msg}", ex.InnerException);
                }
        }

        /// <summary>
        /// Sets the geometry to null.
        /// </summary>
        public void SetNullGeometry()
        {
            // Nothing is written when the table has no shape field.
            if (_shapeFieldIndex > -1)
            {
                _rowBuffer[_shapeFieldIndex] = null;
            }
        }

        /// <summary>
        /// Sets the point X and Y geometry positions.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public void SetPoint(double x, double y)
        {
            if (_shapeFieldIndex > -1)
            {
                // The point gets a null spatial reference, so it takes on the table's.
                MapPoint point = new MapPointBuilder(x, y, null).ToGeometry();
                _rowBuffer[_shapeFieldIndex] = point;
            }
        }

        public void Dispose()
        {
            if (_rowBuffer != null)
            {
                _rowBuffer.Dispose();
                _rowBuffer = null;
            }
        }
    }
}
