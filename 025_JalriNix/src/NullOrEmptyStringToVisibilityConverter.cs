/*
 * Maps a bound value to one of two settable Visibility values. Null, or any value whose text is
 * empty, gives NullOrEmpty, which is Collapsed by default. Anything else gives NotNullOrEmpty,
 * which is Visible by default. Converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalriNix
{
    public class NullOrEmptyStringToVisibilityConverter : IValueConverter
    {
        public NullOrEmptyStringToVisibilityConverter()
        {
            NullOrEmpty = Visibility.Collapsed;
            NotNullOrEmpty = Visibility.Visible;
        }

        public Visibility NullOrEmpty { get; set; }
        public Visibility NotNullOrEmpty { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = value == null ? string.Empty : value.ToString();
            return string.IsNullOrEmpty(str) ? NullOrEmpty : NotNullOrEmpty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
