/*
 * Name and overall score for a table, plus per-attribute results; the list starts empty, and the
 * setter can replace it.
 */
using System.Collections;
using System.Collections.Generic;
using MELVOLIN.Contracts;

namespace MELVOLIN.WPF.UI.Model;

internal class TableQualityResult : ITableQualityResult
{
    internal TableQualityResult()
    {
        AttributeResults = new List<IAttributeQualityResult>();
    }

    public string Name { get; set; }

    public int Score { get; set; }

    public IList<IAttributeQualityResult> AttributeResults { get; set; }
}
