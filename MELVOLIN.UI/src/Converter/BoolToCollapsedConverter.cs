/*
 * Maps a bool binding value to Visibility for one-way bindings: true gives Visible, while false,
 * null or any non-bool value gives Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace MELVOLIN.UI.Converter
{
	public class BoolToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            { 
                if (value == null)
                    return Visibility.Collapsed;

                // A non-bool value makes this cast throw InvalidCastException, and the catch turns
                // that into Collapsed.
                return (bool)value == true ? Visibility.Visible :
                                             Visibility.Collapsed;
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
