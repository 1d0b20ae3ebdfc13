/*
 * Tests text against one shared regex built once; the pattern is unanchored, so any run of ASCII
 * letters, digits or underscores matches, for example in "a-b".
 */
using System.Text.RegularExpressions;
using AxTable;

namespace MELVOLIN.WPF.UI.Model;

internal class AttributeToken
{
    private static readonly Regex _regex;

    private const string _pattern = "[a-zA-Z0-9_]+";

    static AttributeToken()
    {
        _regex = new Regex(_pattern);
    }

     internal static bool IsMatch(string text)
     {
         return _regex.IsMatch(text);
     }
}
