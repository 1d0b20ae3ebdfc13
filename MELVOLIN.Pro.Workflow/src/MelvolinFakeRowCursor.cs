using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// Cursor that yields a single reused fake row with rising object IDs and no real data behind
    /// it.
    /// </summary>
    public class MelvolinFakeRowCursor : IRowCursor
    {
        private readonly long _rowCount;
        private long _rowIndex;
        private readonly MelvolinFakeRow _row;

        public MelvolinFakeRowCursor(long rowCount)
        {
            _rowCount = rowCount;
            _rowIndex = 0;
            _row = new MelvolinFakeRow();
        }

        public void Dispose()
        {
        }

        public bool MoveNext()
        {
            // Post-increment makes the IDs run 0, 1, 2, and so on; the < test yields rowCount
            // rows, e.g. rowCount 2 gives IDs 0 and 1.
            _row.ObjectId = _rowIndex++;
            return _row.ObjectId < _rowCount;
        }

        public int FindField(string fieldName)
        {
            // No fields exist on a fake row, so every lookup reports not found.
            return -1;
        }

        public IRow Current => _row;
    }
}
