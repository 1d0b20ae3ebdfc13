/*
 * Shows an element only when its bound value is a CoordSystemInfo. Leaf coordinate systems get
 * Visible, while categories, regions and null get Collapsed. ConvertBack returns null, so the
 * converter serves one-way bindings only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using MELVOLIN.UI.Model;

namespace MELVOLIN.UI.Converter
{
    public class ValueToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is CoordSystemInfo == false)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
            catch (Exception)
            {
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
