/*
 * Passes one raw attribute straight through: GetValue returns the record's raw value, and SetValue
 * stores the given value with no conversion or checks.
 */
using System.Collections.Generic;
using AxTable;

namespace MELVOLIN.Pro.Module.Model
{
    internal class MelvolinSimpleAttribute : IMelvolinAttribute
    {
        private readonly IAttribute _attribute;

        internal MelvolinSimpleAttribute(IAttribute attribute)
        {
            _attribute = attribute;
        }

        public object GetValue(IMelvolinRecord record)
        {
            return record.GetRawValue(_attribute);
        }

        public void SetValue(IMelvolinRecord record, object value)
        {
            record.SetRawValue(_attribute, value);
        }

        /// <summary>
        /// A new single-item list is built on each access, so changing it does not affect this
        /// attribute.
        /// </summary>
        public IList<IAttribute> RawAttributes => new List<IAttribute> { _attribute };
    }
}
