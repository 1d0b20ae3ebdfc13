using System.Collections.Generic;
using System.Linq;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Enumerating a stack yields the newest entry first: Undo and UndoCache run in reverse order
    /// of Add, Redo runs in the order of Add.
    /// </summary>
    class MelvolinCompositeDataOperation : IMelvolinRecordOperation
    {
        private readonly Stack<IMelvolinRecordOperation> _operations;
        internal MelvolinCompositeDataOperation()
        {
            _operations = new Stack<IMelvolinRecordOperation>();
        }
        internal void Add(IMelvolinRecordOperation operation)
        {
            _operations.Push(operation);
        }

        internal bool IsEmpty { get { return _operations.Count < 1; } }

        public void Redo()
        {
            foreach (var operation in _operations.Reverse())
            {
                operation.Redo();
            }
        }

        public void Undo()
        {
            foreach (var operation in _operations)
            {
                operation.Undo();
            }
        }

        public void UndoCache()
        {
            foreach (var operation in _operations)
            {
                operation.UndoCache();
            }
        }
    }
}
