using System.Collections.Generic;
using System.Linq;
using ArcGIS.Desktop.Mapping;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// An edit of the records of some map members. The host undoes and redoes the rows itself and
    /// replays them through its edit event (MelvolinModule), which applies them to the tabs; what
    /// is left to the operation is the record cache.
    /// </summary>
    internal abstract class MelvolinRecordOperation : IMelvolinRecordOperation
    {
        protected MelvolinRecordOperation(Dictionary<MapMember, List<long>> objectIds,
            IList<RecordCacheChanges> cacheChanges)
        {
            ObjectIds = new HashSet<long>(objectIds.Values.SelectMany(ids => ids));
            CacheChanges = cacheChanges;
        }

        /// <summary>
        /// The object ids the edit touched.
        /// </summary>
        protected HashSet<long> ObjectIds { get; }

        /// <summary>
        /// The changes of the record caches during the edit session; this edit's are on top while
        /// it is being recorded.
        /// </summary>
        protected IList<RecordCacheChanges> CacheChanges { get; }

        public void Redo()
        {
            // The replayed rows record their cache changes again (MelvolinTableModel).
        }

        public void Undo()
        {
            UndoCache();
        }

        public abstract void UndoCache();
    }
}
