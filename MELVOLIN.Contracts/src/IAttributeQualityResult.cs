namespace MELVOLIN.Contracts;

/// <summary>
/// The quality score of one attribute of a table.
/// </summary>
public interface IAttributeQualityResult
{
    ITableQualityResult TableQualityResult { get; }

    string Name { get; }

    int Score { get; }
}
