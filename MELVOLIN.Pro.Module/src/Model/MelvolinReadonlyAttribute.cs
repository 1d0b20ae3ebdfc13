/*
 * Exposes one raw attribute of a record for reading only: GetValue returns the raw value
 * unchanged, and SetValue discards whatever it is given.
 */
using System.Collections.Generic;
using AxTable;

namespace MELVOLIN.Pro.Module.Model
{
    internal class MelvolinReadonlyAttribute : IMelvolinAttribute
    {
        private readonly IAttribute _attribute;

        internal MelvolinReadonlyAttribute(IAttribute attribute)
        {
            _attribute = attribute;
        }

        public object GetValue(IMelvolinRecord record)
        {
            return record.GetRawValue(_attribute);
        }

        /// <summary>
        /// Writes are ignored, so the record keeps its current value.
        /// </summary>
        public void SetValue(IMelvolinRecord record, object value)
        {
            // no-op
        }

        public IList<IAttribute> RawAttributes => new List<IAttribute> { _attribute };
    }
}
