namespace MELVOLIN.Contracts;

/// <summary>
/// The current record of a record iterator: values by field name and the point, NaN when the
/// record has none.
/// </summary>
public interface IMelvolinRecord
{
    object GetValue(string fieldName);

    void GetPoint(out double x, out double y);
}
