namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// An edit recorded on the operation stack.
    /// </summary>
    internal interface IMelvolinRecordOperation
    {
        void Redo();

        void Undo();

        /// <summary>
        /// Rolls back what the edit changed in the record caches.
        /// </summary>
        void UndoCache();
    }
}
