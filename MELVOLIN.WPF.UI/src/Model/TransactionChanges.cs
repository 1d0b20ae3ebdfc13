/*
 * Holds a selected-id set and a flag showing whether a selection was recorded.
 */
using System.Collections.Generic;

namespace MELVOLIN.WPF.UI.Model;

internal class TransactionChanges
{
    private readonly ISet<long> _selectedIds;

    internal TransactionChanges()
    {
        _selectedIds = new HashSet<long>();
    }

    internal bool HasSelectionChanges { get; set; }

    /// <summary>
    /// The flag is set even if the ids are unchanged; the set is replaced, duplicates in the input
    /// collapse, and Selection returns the live set rather than a copy.
    /// </summary>
    internal void SetSelection(ICollection<long> selectedIds)
    {
        HasSelectionChanges = true;
        _selectedIds.Clear();
        foreach (long id in selectedIds)
        {
            _selectedIds.Add(id);
        }
    }

    internal ICollection<long> Selection
    {
        get { return _selectedIds; }
    }
}
