using System.Collections.Generic;
using ArcGIS.Desktop.Mapping;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Record values changed from modified features.
    /// </summary>
    internal class MelvolinModifyRecordOperation : MelvolinRecordOperation
    {
        internal MelvolinModifyRecordOperation(Dictionary<MapMember, List<long>> modifies)
            : base(modifies, new List<RecordCacheChanges>())
        {
        }

        public override void UndoCache()
        {
            // A modify changes values only; the record caches map ids and keep theirs.
        }
    }
}
