/*
 * Wraps an ArcGIS Pro row cursor as IRowCursor, passing moves and field lookups straight through
 * and handing out one reused MelvolinRow. Dispose releases the last row that was read and then the
 * cursor itself.
 */
using ArcGIS.Core.Data;
using MELVOLIN.Contracts;

namespace MELVOLIN.Pro.Workflow
{
    public class MelvolinRowCursor : IRowCursor
    {
        private readonly ArcGIS.Core.Data.RowCursor _cursor;
        private readonly MelvolinRow _row;

        public MelvolinRowCursor(ArcGIS.Core.Data.RowCursor cursor)
        {
            _cursor = cursor;
            _row = new MelvolinRow();
        }

        public void Dispose()
        {
            // The null check covers a cursor whose Current was never read.
            _row.Row?.Dispose();
            _cursor.Dispose();
        }

        public bool MoveNext()
        {
            return _cursor.MoveNext();
        }

        public int FindField(string fieldName)
        {
            return _cursor.FindField(fieldName);
        }

        public IRow Current
        {
            get
            {
                // One wrapper is reused and repointed on every read of Current; the row it held
                // before is disposed.
                _row.Row?.Dispose();
                _row.Row = _cursor.Current;
                return _row;
            }
        }
    }
}
