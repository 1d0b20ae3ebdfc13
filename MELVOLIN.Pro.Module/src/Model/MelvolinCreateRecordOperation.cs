using System.Collections.Generic;
using ArcGIS.Desktop.Mapping;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Records created from new features.
    /// </summary>
    internal class MelvolinCreateRecordOperation : MelvolinRecordOperation
    {
        internal MelvolinCreateRecordOperation(Dictionary<MapMember, List<long>> creates,
            IList<RecordCacheChanges> cacheChanges) : base(creates, cacheChanges)
        {
        }

        public override void UndoCache()
        {
            // The undo's replay deletes the created features, and DeleteFeatures finds their
            // records and takes them out of the record caches then.
        }
    }
}
