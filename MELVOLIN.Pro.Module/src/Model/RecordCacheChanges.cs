/*
 * Pairs a record cache with a stack of created object ids and a stack of deleted id pairs, so the
 * most recent change is popped first.
 */
using System.Collections.Generic;
using MELVOLIN.WPF.UI.Model;

namespace MELVOLIN.Pro.Module.Model
{
    class RecordCacheChanges
    {
        internal RecordCacheChanges(IRecordCache cache)
        {
            // The stacks start empty and only the constructor can replace them, though any code in
            // the assembly can push to and pop from them.
            RecordCache = cache;
            CreatedObjectIds = new Stack<long>();
            DeletedObjectIds = new Stack<KeyValuePair<long, long>>();
        }
        internal IRecordCache RecordCache
        {
            get;
            private set;
        }
        internal Stack<long> CreatedObjectIds
        {
            get;
            private set;
        }
        internal Stack<KeyValuePair<long, long>> DeletedObjectIds
        {
            get;
            private set;
        }
    }
}
