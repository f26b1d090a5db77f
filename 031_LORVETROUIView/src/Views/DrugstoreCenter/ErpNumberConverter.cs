/*
 * One-way binding converter that shows a count as a number only when its text parses as a
 * non-negative int, and as "--" otherwise. So the -1 placeholders, null, empty and non-numeric
 * values all display as "--", and any exception while reading the value is swallowed the same way.
 */
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using System;
using System.Globalization;
using System.Windows.Data;

namespace LORVETRO.UI.View.Views.DrugstoreCenter
{
    /// <summary>
    /// ErpNumberConverter
    /// </summary>
    public class ErpNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    int input;
                    if (int.TryParse(value.ToString(), out input))
                    {
                        if (input >= 0)
                        {
                            return input;
                        }
                    }

                }
            }
            catch (Exception)
            {
            }

            return "--";
        }

        /// <summary>
        /// Not supported, so the converter works only with one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
