/*
 * Wraps a raw record so that attribute values are read and written through its indexer, keyed by
 * attribute.
 */
using AxTable;

namespace MELVOLIN.Pro.Module.Model
{
    internal class MelvolinRecord : IMelvolinRecord
    {
        private IRecord _record;

        internal MelvolinRecord(IRecord record)
        {
            _record = record;
        }

        /// <summary>
        /// Settable, so one wrapper can be pointed at another underlying record. Later reads and
        /// writes go to the new one.
        /// </summary>
        internal IRecord RawRecord
        {
            get => _record;
            set => _record = value;
        }

        public object GetRawValue(IAttribute attribute)
        {
            return _record[attribute];
        }

        public void SetRawValue(IAttribute attribute, object value)
        {
            _record[attribute] = value;
        }
    }
}
