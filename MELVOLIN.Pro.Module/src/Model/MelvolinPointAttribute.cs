/*
 * Maps one point-valued attribute onto two raw attributes of a record, one holding X and one
 * holding Y. Reading returns both raw values as a two-element object array in X, Y order. Writing
 * splits a map point into its coordinates.
 */
using System.Collections.Generic;
using ArcGIS.Core.Geometry;
using AxTable;

namespace MELVOLIN.Pro.Module.Model
{
    internal class MelvolinPointAttribute : IMelvolinAttribute
    {
        private readonly IAttribute _xAttribute;
        private readonly IAttribute _yAttribute;

        internal MelvolinPointAttribute(IAttribute xAttribute, IAttribute yAttribute)
        {
            _xAttribute = xAttribute;
            _yAttribute = yAttribute;
        }

        public object GetValue(IMelvolinRecord record)
        {
            return new[] { record.GetRawValue(_xAttribute), record.GetRawValue(_yAttribute) };
        }

        public void SetValue(IMelvolinRecord record, object value)
        {
            // Any value that is not a map point, including null, clears both raw values to null,
            // and so does an empty point. X and Y are always written together.
            if (value is MapPoint mapPoint && !mapPoint.IsEmpty)
            {
                record.SetRawValue(_xAttribute, mapPoint.X);
                record.SetRawValue(_yAttribute, mapPoint.Y);
            }
            else
            {
                record.SetRawValue(_xAttribute, null);
                record.SetRawValue(_yAttribute, null);
            }
        }

        /// <summary>
        /// A new list is built on each access, in X, Y order.
        /// </summary>
        public IList<IAttribute> RawAttributes => new List<IAttribute> { _xAttribute, _yAttribute };
    }
}
