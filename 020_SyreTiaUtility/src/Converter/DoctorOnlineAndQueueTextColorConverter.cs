/*
 * Maps a status code to the brush for its label text: 0 to blue, 1 to red, 2 to grey, and anything
 * else to black.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace SyreTia.Utility.Converter
{
    /// <summary>
    /// 用于在界面 备注：
    /// 蓝色："#3399FF"
    ///红色："#FE4843"
    ///灰色："#999FA5"
    /// </summary>
    public class DoctorOnlineAndQueueTextColorConverter : IValueConverter
    {
        /// <summary>
        /// 用于在界面 备注：设置不同状态信息的字体颜色
        /// </summary>
        /// <param name="value">在线状态0 ，忙碌1 ，离线2</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Black is the fallback for unparsable input and for unknown codes, such as null or 3.
            Brush errorBrush = new SolidColorBrush(Colors.Black);
            try
            {
                int status = 0;
                // The value is parsed from its string form, so the int 1 and the string "1" both
                // give red.
                if (!Int32.TryParse(value?.ToString(), out status))
                {
                    return errorBrush;
                }
                if (status == 0)
                {
                    // A new brush is created on every call instead of reusing a shared one.
                    return new SolidColorBrush(Color.FromRgb(0x33, 0x99, 0xFF));
                }
                else if (status == 1)
                {
                    return new SolidColorBrush(Color.FromRgb(0xFE, 0x48, 0x43));
                }
                else if (status == 2)
                {
                    return new SolidColorBrush(Color.FromRgb(0x99, 0x9F, 0xA5));
                }
            }
            catch (Exception)
            {
            }
            return errorBrush;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
