using System.Collections.Generic;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Enumerating a stack yields the newest entry first. Undo, Redo and UndoCache therefore all
    /// run in reverse order of Add.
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
            foreach (var operation in _operations)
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
