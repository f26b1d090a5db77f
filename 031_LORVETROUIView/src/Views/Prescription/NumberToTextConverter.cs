/*
 * Turns a bound value into display text through NumberConvertHelper.IntToString, while null or
 * text that is not an int gives an empty string. ProvideValue returns the instance itself, so XAML
 * uses it as a converter with no resource entry. Converting back throws.
 */
using SyreTia.Utility;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace LORVETRO.UI.View.Views.Prescription
{
    /// <summary>
    /// 序号转带圈数字（1→①），用作标记扩展：{local:NumberToTextConverter}
    /// </summary>
    public class NumberToTextConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int number;
            // Parsing the value's text accepts an int or a numeric string alike, so "3" and 3 both
            // give 3.
            if (value == null || !int.TryParse(value.ToString(), out number))
            {
                return "";
            }
            return NumberConvertHelper.IntToString(number);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
