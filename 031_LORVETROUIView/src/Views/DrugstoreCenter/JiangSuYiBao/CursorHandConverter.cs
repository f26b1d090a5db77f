/*
 * Turns a bound value into a cursor: Hand when the value's string form parses as the boolean true,
 * otherwise Arrow. A bool true gives "True", so the result is Hand. Null, empty, "False" and text
 * such as "yes" that fails to parse all give Arrow.
 */
using System;
using System.Windows.Data;
using System.Windows.Input;

namespace LORVETRO.UI.View.Views.DrugstoreCenter.JiangSuYiBao
{
    public class CursorHandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Cursor cursor = Cursors.Arrow;
            if (value == null)
            {
                return cursor;
            }
            // Works on the string form, so both a bool and a string like "true" are accepted.
            string sIsEnabled = value.ToString();
            if (string.IsNullOrEmpty(sIsEnabled))
            {
                return cursor;
            }
            bool isEnabled = false;
            if (bool.TryParse(sIsEnabled, out isEnabled))
            {
                if (isEnabled)
                {
                    return Cursors.Hand;
                }
                else
                {
                    return cursor;
                }
            }
            else
            {
                return cursor;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
