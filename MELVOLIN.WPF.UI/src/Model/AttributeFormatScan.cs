/*
 * Guesses whether an attribute's numeric text uses German or English decimal separators. Scan is
 * called once per sample value and moves one score per culture up or down; UpdateAttributeFormat
 * is called after the samples and writes the winning format pattern into the attribute.
 */
using System.Globalization;
using AxTable;

namespace MELVOLIN.WPF.UI.Model;

internal class AttributeFormatScan
{
    private readonly NumberFormatInfo _englishFormatInfo;
    private readonly NumberFormatInfo _germanFormatInfo;
    /// <summary>
    /// Running tallies: +1 for each value that fits the culture, -1 for each that fails or looks
    /// like mixed separators.
    /// </summary>
    private int _enDoubleScore;
    private int _deDoubleScore;

    internal AttributeFormatScan(IAttribute attribute)
    {
        Attribute = attribute;
        _englishFormatInfo = NumberFormatInfo.GetInstance(CultureInfo.GetCultureInfo("en-EN"));
        _germanFormatInfo = NumberFormatInfo.GetInstance(CultureInfo.GetCultureInfo("de-DE"));
    }

    internal IAttribute Attribute { get; }

    internal void Scan(object value)
    {
        // Null values leave both scores unchanged.
        if (value is null)
        {
            return;
        }

        string stringValue = value.ToString();
        double doubleValue;

        // NumberStyles.Any also accepts the culture's thousands separator, so text can parse under
        // both cultures with different meanings. Example, with ',' as the German and '.' as the
        // English decimal separator: "1.5" parses under German as 15, but it holds '.' and no ',',
        // so the German score drops by one; under English it parses as 1.5 with no ',', so the
        // English score rises.
        if (double.TryParse(stringValue, NumberStyles.Any, _germanFormatInfo, out doubleValue))
        {
            //we investigate potential mixing of decimal/thousand separators to avoiding desaster!
            if (stringValue.Contains(_englishFormatInfo.CurrencyDecimalSeparator) &&
                  false == stringValue.Contains(_germanFormatInfo.CurrencyDecimalSeparator))
            {
                --_deDoubleScore; //probably a mixture of decimal and thousand separator.
            }
            else
            {
                ++_deDoubleScore;
            }
        }
        else
        {
            --_deDoubleScore;
        }

        if (double.TryParse(stringValue, NumberStyles.Any, _englishFormatInfo, out doubleValue))
        {
            //we investigate potential mixing of decimal/thousand separators to avoiding desaster!
            if (stringValue.Contains(_germanFormatInfo.CurrencyDecimalSeparator) &&
                  false == stringValue.Contains(_englishFormatInfo.CurrencyDecimalSeparator))
            {
                --_enDoubleScore; //probably a mixture of decimal and thousand separator.
            }
            else
            {
                ++_enDoubleScore;
            }
        }
        else
        {
            --_enDoubleScore;
        }
    }

    internal bool UpdateAttributeFormat()
    {
        // The format changes only when at least one score is positive. Example: German 3, English
        // 5 gives "####.####"; a tie such as 5 and 5 gives "####,####".
        if (0 < _deDoubleScore || 0 < _enDoubleScore)
        {
            Attribute.Format = _deDoubleScore < _enDoubleScore ? "####.####" : "####,####";
        }

        return false;
    }
}
