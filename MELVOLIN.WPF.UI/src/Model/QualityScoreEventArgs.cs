using System;
using MELVOLIN.Contracts;

namespace MELVOLIN.WPF.UI.Model;

/// <summary>
/// Event data carrying one table quality result, set in the constructor and exposed read-only.
/// </summary>
public class QualityScoreEventArgs : EventArgs
{
    private readonly ITableQualityResult _result;

    public QualityScoreEventArgs(ITableQualityResult result)
    {
        _result = result;
    }

    public ITableQualityResult Result
    {
        get { return _result; }
    }
}
