/*
 * Picks the X and Y coordinate attributes from the attributes it visits, considering only those of
 * DOUBLE data type. With name checking on, an attribute fills X or Y when its upper-cased name is
 * in a fixed list; with it off, the first two doubles fill X and then Y. A slot, once filled, is
 * never replaced, so the first match wins.
 */
using System;
using System.Collections.Generic;
using AxTable;

namespace MELVOLIN.WPF.UI.Model;
public class CoordinateAttributeVisitor
{
    public IAttribute XAttribute { get; private set; }

    public IAttribute YAttribute { get; private set; }

    private static readonly IList<string> XNames;
    private static readonly IList<string> YNames;
    private const string DoubleDataType = "DOUBLE";

    static CoordinateAttributeVisitor()
    {
        XNames = new List<string> { "X", "LON", "LONGITUDE", "RECHTSWERT" };
        YNames = new List<string> { "Y", "LAT", "LATITUDE", "HOCHWERT" };
    }


    public void Visit(IAttribute attribute, bool validateName = true)
    {
        if (attribute is null)
        {
            return;
        }

        // The data type comparison ignores case, and a null data type rejects the attribute.
        if (attribute.DataType is null || 0 != string.Compare(DoubleDataType, attribute.DataType, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Example: visiting doubles A, B and C with no name check gives X = A and Y = B, and C is
        // ignored.
        if (false == validateName)
        {
            if (XAttribute is null)
            {
                XAttribute = attribute;
            }
            else if(YAttribute is null)
            {
                YAttribute = attribute;
            }

            return;
        }

        // Upper-casing lets "lon" or "Hochwert" match the lists; a null Name would throw here.
        string attributeName = attribute.Name.ToUpperInvariant();

        if (XAttribute is null && XNames.Contains(attributeName))
        {
            XAttribute = attribute;
        }
        else if (YAttribute is null && YNames.Contains(attributeName))
        {
            YAttribute = attribute;
        }
    }

    public void VisitGroup(IAttributeGroup? group, bool validateName = true)
    {
        if (group is null)
        {
            return;
        }

        // The count is read once before the loop, and entries that are not IAttribute are skipped.
        var count = group.Attributes.Count;

        for (int i = 0; i < count; ++i)
        {
            if (group.Attributes[i] is IAttribute attribute)
            {
                Visit(attribute, validateName);
            }
        }
    }

}
