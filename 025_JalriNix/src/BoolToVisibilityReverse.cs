/*
 * Inverts a boolean for visibility: false shows the element, and true gives Hidden, which unlike
 * Collapsed keeps its layout space. Input must be a boxed bool, and converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JalriNix
{
    public class BoolToVisibilityReverse : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b_value = (bool)value;
            if (!b_value)
                return Visibility.Visible;
            else
                return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
