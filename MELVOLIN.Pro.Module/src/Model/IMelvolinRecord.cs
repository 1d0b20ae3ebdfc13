using AxTable;

namespace MELVOLIN.Pro.Module.Model
{
    /// <summary>
    /// A record of a table tab whose values are read and written by the tab's attributes.
    /// </summary>
    internal interface IMelvolinRecord
    {
        object GetRawValue(IAttribute attribute);

        void SetRawValue(IAttribute attribute, object value);
    }
}
