using System.Collections.Generic;
using ArcGIS.Desktop.Mapping;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Records deleted with their features.
    /// </summary>
    internal class MelvolinDeleteRecordOperation : MelvolinRecordOperation
    {
        internal MelvolinDeleteRecordOperation(Dictionary<MapMember, List<long>> deletes,
            IList<RecordCacheChanges> cacheChanges) : base(deletes, cacheChanges)
        {
        }

        /// <summary>
        /// The deleted object ids come back into the record caches with their former ids, so the
        /// restored features' records get them again.
        /// </summary>
        public override void UndoCache()
        {
            foreach (var changes in CacheChanges)
            {
                while (0 < changes.DeletedObjectIds.Count && ObjectIds.Contains(changes.DeletedObjectIds.Peek().Key))
                {
                    var deleted = changes.DeletedObjectIds.Pop();
                    if (!changes.RecordCache.ContainsObjectId(deleted.Key))
                    {
                        changes.RecordCache.Add(deleted.Key, deleted.Value);
                    }
                }
            }
        }
    }
}
