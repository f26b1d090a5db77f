/*
 * Value converter that shows any bound value as its ToString text; a null value makes Convert
 * throw, and ConvertBack always throws NotImplementedException.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace WpfDemo
{
    /// <summary>
    /// 选中项转换为绑定字符串
    /// </summary>
    public class StringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
