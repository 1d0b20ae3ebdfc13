/*
 * Exposes an ArcGIS Pro Row through IRow. Values are read with the row's indexer by name or by
 * position, and the wrapped row is set from outside.
 */
using ArcGIS.Core.Data;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
    internal class MelvolinRow : IRow
    {
        internal ArcGIS.Core.Data.Row Row { get; set; }

        public long GetObjectId()
        {
            return Row.GetObjectID();
        }

        public object GetValue(string fieldName)
        {
            return Row[fieldName];
        }

        public object GetValue(int fieldIndex)
        {
            return Row[fieldIndex];
        }
    }
}
