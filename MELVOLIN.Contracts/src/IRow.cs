namespace MELVOLIN.Contracts;

/// <summary>
/// One row of a table source, read by field name or by field index.
/// </summary>
public interface IRow
{
    long GetObjectId();

    object GetValue(string fieldName);

    object GetValue(int fieldIndex);
}
