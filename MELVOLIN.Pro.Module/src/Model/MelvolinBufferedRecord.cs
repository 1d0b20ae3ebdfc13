/*
 * Holds the values of many records in one two-dimensional buffer, with one row per record and one
 * column per attribute, and exposes the row chosen by RecordIndex as a single record.
 */
using System.Collections.Generic;
using MELVOLIN.Datasources;

namespace MELVOLIN.Pro.Module.Model
{
    class MelvolinBufferedRecord : IMelvolinRecord
    {
        readonly object[,] _buffer;
        readonly IDictionary<AxTable.IAttribute, int> _attributeIndices;
        readonly int _recordCount;
        internal MelvolinBufferedRecord(int recordCount, IDictionary<AxTable.IAttribute, int> attributeIndices)
        {
            // For recordCount 3 and two attributes the buffer is 3 by 2. With RecordIndex 1 and an
            // attribute mapped to column 0, GetRawValue reads [1,0].
            _buffer = new object[recordCount, attributeIndices.Count];
            _recordCount = recordCount;
            _attributeIndices = attributeIndices;
        }
        internal int RecordIndex { get; set; }
        internal int RecordCount { get { return _recordCount; } }
        internal int AttributeCount { get { return _attributeIndices.Count; } }
        /// <summary>
        /// Set RecordIndex before reading or writing. An attribute missing from the index map
        /// throws, as does an index outside 0 to RecordCount - 1.
        /// </summary>
        public object GetRawValue(AxTable.IAttribute attribute)
        {
            return _buffer[RecordIndex, _attributeIndices[attribute]];
        }

        public void SetRawValue(AxTable.IAttribute attribute, object value)
        {
            _buffer[RecordIndex, _attributeIndices[attribute]] = value;
        }
        internal object[,] RawBuffer { get { return _buffer; } }
    }
}
