using System.Collections.Generic;
using System.Linq;
using ArcGIS.Desktop.Mapping;
using MELVOLIN.WPF.UI.Model;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Records deleted with their features.
    /// </summary>
    internal class MelvolinDeleteRecordOperation : MelvolinRecordOperation
    {
        /// <summary>
        /// The deleted object ids of each record cache with their former ids, newest first.
        /// </summary>
        private readonly Dictionary<IRecordCache, List<KeyValuePair<long, long>>> _deleted =
            new Dictionary<IRecordCache, List<KeyValuePair<long, long>>>();

        internal MelvolinDeleteRecordOperation(Dictionary<MapMember, List<long>> deletes,
            IList<RecordCacheChanges> cacheChanges) : base(deletes, cacheChanges)
        {
            // Later replays stack their changes on this edit's, so they are taken now.
            foreach (var changes in CacheChanges)
            {
                _deleted[changes.RecordCache] = changes.DeletedObjectIds
                    .TakeWhile(deleted => ObjectIds.Contains(deleted.Key)).ToList();
            }
        }

        /// <summary>
        /// The deleted object ids come back into the record caches with their former ids, so the
        /// restored features' records get them again.
        /// </summary>
        public override void UndoCache()
        {
            foreach (var kvp in _deleted)
            {
                foreach (var deleted in kvp.Value)
                {
                    if (!kvp.Key.ContainsObjectId(deleted.Key))
                    {
                        kvp.Key.Add(deleted.Key, deleted.Value);
                    }
                }
            }
        }
    }
}
