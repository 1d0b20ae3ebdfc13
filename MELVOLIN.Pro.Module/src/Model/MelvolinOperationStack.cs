using System.Collections.Generic;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// The edits of the current edit session, newest on top. The host replays an undo and a redo
    /// as edits (MelvolinModule): an undo's replay is no edit of its own, a redo's is the edit
    /// again and goes on top. Saving or discarding the edits ends the session.
    /// </summary>
    internal class MelvolinOperationStack
    {
        private readonly Stack<IMelvolinRecordOperation> _operations = new Stack<IMelvolinRecordOperation>();

        /// <summary>
        /// Set while an edit is being undone, until its replay is added.
        /// </summary>
        private bool _undoing;

        internal void Add(IMelvolinRecordOperation operation)
        {
            if (_undoing)
            {
                _undoing = false;
                return;
            }

            _operations.Push(operation);
        }

        /// <summary>
        /// Takes the newest edit off the stack, as it is being undone; null when there is none.
        /// The undo's replay that follows is not recorded.
        /// </summary>
        internal IMelvolinRecordOperation GetLast()
        {
            _undoing = true;
            return 0 < _operations.Count ? _operations.Pop() : null;
        }

        /// <summary>
        /// The record caches keep the session's changes.
        /// </summary>
        internal void Save()
        {
            _operations.Clear();
            _undoing = false;
            MelvolinTableModel.GetInstance().SaveChanges();
        }

        /// <summary>
        /// The record caches return to where the session started.
        /// </summary>
        internal void Discard()
        {
            _operations.Clear();
            _undoing = false;
            MelvolinTableModel.GetInstance().DiscardChanges();
        }
    }
}
