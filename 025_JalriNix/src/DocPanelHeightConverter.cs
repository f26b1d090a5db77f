/*
 * Splits an available height into two equal parts after removing 20 units: 420 gives 200. Input
 * must be a boxed double, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JalriNix
{
    class DocPanelHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value - 20) / 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
