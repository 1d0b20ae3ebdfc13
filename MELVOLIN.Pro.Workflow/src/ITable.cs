using System;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// A table of a workspace that rows are inserted into through its row buffer.
    /// </summary>
    public interface ITable : IDisposable
    {
        string WorkspaceConnectionString { get; }

        string TableName { get; }

        IRowBuffer CreateRowBuffer();

        void InsertRow();
    }
}
