/*
 * Two-way map between field names and attributes, kept as two dictionaries that Add fills in step.
 */
using System.Collections.Generic;
using AxTable;

namespace MELVOLIN.WPF.UI.Model;

internal class SimpleFieldMap
{
    private readonly IDictionary<string, IAttribute> _fields;
    private readonly IDictionary<IAttribute, string> _attributes;

    internal SimpleFieldMap()
    {
        _fields = new Dictionary<string, IAttribute>();
        _attributes = new Dictionary<IAttribute, string>();
    }

    internal void Add(string fieldName, IAttribute attribute)
    {
        // A duplicate field name or attribute makes Add throw ArgumentException.
        _fields.Add(fieldName, attribute);
        _attributes.Add(attribute, fieldName);
    }

    internal bool ContainsFieldName(string fieldName)
    {
        if (_fields.ContainsKey(fieldName))
        {
            return true;
        }
  
        return false;
    }

    /// <summary>
    /// An unknown key throws KeyNotFoundException, here and in GetFieldName.
    /// </summary>
    internal IAttribute GetAttribute(string fieldName)
    {
        return _fields[fieldName];
    }

    internal string GetFieldName(IAttribute attribute)
    {
        return _attributes[attribute];
    }
}
