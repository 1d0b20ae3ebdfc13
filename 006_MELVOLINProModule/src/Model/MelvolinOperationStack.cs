using System.Collections.Generic;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// The edits of the current edit session, newest on top. Saving or discarding the edits ends
    /// the session.
    /// </summary>
    internal class MelvolinOperationStack
    {
        private readonly Stack<IMelvolinRecordOperation> _operations = new Stack<IMelvolinRecordOperation>();

        internal void Add(IMelvolinRecordOperation operation)
        {
            _operations.Push(operation);
        }

        /// <summary>
        /// Takes the newest edit off the stack, as it is being undone; null when there is none.
        /// </summary>
        internal IMelvolinRecordOperation GetLast()
        {
            return 0 < _operations.Count ? _operations.Pop() : null;
        }

        /// <summary>
        /// The record caches keep the session's changes.
        /// </summary>
        internal void Save()
        {
            _operations.Clear();
            MelvolinTableModel.GetInstance().SaveChanges();
        }

        /// <summary>
        /// The record caches return to where the session started.
        /// </summary>
        internal void Discard()
        {
            _operations.Clear();
            MelvolinTableModel.GetInstance().DiscardChanges();
        }
    }
}
