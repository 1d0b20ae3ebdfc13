using System;

namespace MELVOLIN.Pro.Workflow
{
    /// <summary>
    /// The values of the row that the table inserts next.
    /// </summary>
    public interface IRowBuffer : IDisposable
    {
        void Set(string fieldName, object value);

        void SetNullGeometry();

        void SetPoint(double x, double y);
    }
}
