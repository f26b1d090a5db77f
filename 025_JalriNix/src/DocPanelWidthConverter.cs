/*
 * Splits an available width into three equal parts after removing 30 units: 930 gives 300. Input
 * must be a boxed double, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace JalriNix
{
    class DocPanelWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value - 30) / 3;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
