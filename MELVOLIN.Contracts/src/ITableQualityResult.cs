using System.Collections.Generic;

namespace MELVOLIN.Contracts;

/// <summary>
/// The quality score of a table, with the scores of its attributes.
/// </summary>
public interface ITableQualityResult
{
    string Name { get; }

    int Score { get; }

    IList<IAttributeQualityResult> AttributeResults { get; }
}
