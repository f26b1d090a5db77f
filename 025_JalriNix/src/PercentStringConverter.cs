/*
 * Formats an integer percentage as a whole-number percent string: 37 becomes 0.37, shown with the
 * current culture's percent pattern. Input must be a boxed int, and converting back throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JalriNix
{
    public class PercentStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Format("{0:P0}", (int)value/100.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
