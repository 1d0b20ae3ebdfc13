/*
 * Stands in for a row with a settable object ID and one value; both GetValue overloads ignore
 * their argument and return that same value.
 */
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
    internal class MelvolinFakeRow : IRow
    {
        internal long ObjectId { get; set; }

        internal object Value { get; set; }

        public long GetObjectId()
        {
            return ObjectId;
        }

        public object GetValue(string fieldName)
        {
            return Value;
        }

        public object GetValue(int fieldIndex)
        {
            return Value;
        }
    }
}
