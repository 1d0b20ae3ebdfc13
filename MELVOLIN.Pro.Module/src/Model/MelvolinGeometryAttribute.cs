using System.Collections.Generic;
using ArcGIS.Core.Geometry;
using AxTable;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// A whole geometry kept in one attribute.
    /// </summary>
    internal class MelvolinGeometryAttribute : IMelvolinAttribute
    {
        private readonly IAttribute _attribute;

        internal MelvolinGeometryAttribute(IAttribute attribute)
        {
            _attribute = attribute;
        }

        public object GetValue(IMelvolinRecord record)
        {
            return record.GetRawValue(_attribute);
        }

        /// <summary>
        /// A value that is no geometry clears the attribute.
        /// </summary>
        public void SetValue(IMelvolinRecord record, object value)
        {
            record.SetRawValue(_attribute, value as Geometry);
        }

        public IList<IAttribute> RawAttributes => new List<IAttribute> { _attribute };
    }
}
