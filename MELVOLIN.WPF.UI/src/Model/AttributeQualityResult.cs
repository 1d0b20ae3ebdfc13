/*
 * Name and score for one attribute, linked to the table result it belongs to, which is fixed at
 * construction.
 */
using MELVOLIN.Contracts;

namespace MELVOLIN.WPF.UI.Model;

internal class AttributeQualityResult : IAttributeQualityResult
{
    internal AttributeQualityResult(ITableQualityResult tableResult)
    {
        TableQualityResult = tableResult;
    }

    public ITableQualityResult TableQualityResult { get; private set; }

    public string Name { get; set; }

    public int Score { get; set; }
}
