/*
 * Halves a bound width and returns it as a double: 500 gives 250. Input must be a boxed double,
 * and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JalriNix
{
    class GoodParameWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (double)value / 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
