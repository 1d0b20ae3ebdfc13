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

        /// <summary>
        /// The created object ids leave the record caches.
        /// </summary>
        public override void UndoCache()
        {
            foreach (var changes in CacheChanges)
            {
                while (0 < changes.CreatedObjectIds.Count && ObjectIds.Contains(changes.CreatedObjectIds.Peek()))
                {
                    var objectId = changes.CreatedObjectIds.Pop();
                    if (changes.RecordCache.ContainsObjectId(objectId))
                    {
                        changes.RecordCache.Remove(objectId);
                    }
                }
            }
        }
    }
}
