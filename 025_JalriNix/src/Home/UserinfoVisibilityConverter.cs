/*
 * Two multi-binding converters for the identity fields. One shows an element only when all bound
 * values are non-empty, and the other returns true only for a non-empty name with a well-formed ID
 * number. Neither supports binding back.
 */
using SyreTia.Utility;
using System;
using System.Windows.Data;

namespace JalriNix.Home
{
    public class UserinfoVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Any null or empty value hides the element. An empty values array skips the loop
                // and returns Visible.
                foreach (var x in values)
                {
                    if (String.IsNullOrEmpty(x?.ToString()))
                        return System.Windows.Visibility.Collapsed;
                }
                return System.Windows.Visibility.Visible;

            }
            catch (Exception e)
            {
            }
            // Reached only when an exception is swallowed, such as for a null values array, and
            // the element then stays collapsed.
            return System.Windows.Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("PartyNumberConverter 不能反向绑定");
        }
    }

    public class UserinfoErrorToFalseConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Needs at least two values: the name first and the ID number second. Any further
                // values are ignored.
                if(values == null || values.Length<2) return false;
                string name = values[0]?.ToString()?.Trim();
                string id = values[1]?.ToString()?.Trim();
                // Both are trimmed first, so a name of only spaces counts as empty.
                if (string.IsNullOrEmpty(name) || !IDCardNoHelper.IsCorrectFormat(id)) return false;
                return true;
            }
            catch (Exception e)
            {
            }
            return false;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("PartyNumberConverter 不能反向绑定");
        }
    }
}
