using System.Collections.Generic;
using AxTable;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// Reads and writes the value of one dataset field in a record, through the tab attributes
    /// that hold it.
    /// </summary>
    internal interface IMelvolinAttribute
    {
        object GetValue(IMelvolinRecord record);

        void SetValue(IMelvolinRecord record, object value);

        IList<IAttribute> RawAttributes { get; }
    }
}
