/*
 * Picks one of two bound values by a boolean flag in a multi-binding: values[0] is the flag, false
 * returns values[1], and true returns values[2].
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace SyreTia.Utility.Converter
{
    /// <summary>
    /// 用于多值绑定转换器，在开单界面会显示医生排队和科室排队，如果选择了医生，则显示医生排队号，否则显示科室排队号
    /// </summary>
    public class DoctorDpmtMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values == null || values.Length < 3)
                {
                    return string.Empty;
                }
                // A null or non-bool flag, such as DependencyProperty.UnsetValue while bindings
                // load, throws on the cast and ends in the empty string.
                if (!(bool)values[0])
                {
                    return values[1];
                }
                
                return values[2];
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("DoctorDpmtMultiConverter ConvertBack 还未实现");
        }
    }
}
