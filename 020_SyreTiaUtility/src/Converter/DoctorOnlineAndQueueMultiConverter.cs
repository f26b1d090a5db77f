/*
 * Turns a status code and an optional queue count from a multi-binding into a short Chinese status
 * label; values[0] is the status and values[1] the count.
 */
using System;
using System.Windows.Data;
using System.Globalization;


namespace SyreTia.Utility.Converter
{
    public class DoctorOnlineAndQueueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values == null || values.Length == 0)
                {
                    return string.Empty;
                }
                int value1 = 0;
                // Both values are parsed from their ToString output, so ints and numeric strings
                // work alike. A null status throws and ends in the empty string, while a
                // non-numeric one returns empty directly.
                if (!Int32.TryParse(values[0].ToString(), out value1))
                {
                    return string.Empty;
                }

                if (value1 == 0)
                {
                    return "空闲";
                }
                else if (value1 == 1)
                {
                    int value2 = 0;
                    // Status 1 with values {1, 5} gives "5人排队"; a missing or unparsable count
                    // falls back to the plain queue label.
                    if (values.Length >= 2 && values[1] != null && Int32.TryParse(values[1].ToString(), out value2))
                    {
                        return string.Format("{0}人排队", value2);
                    }
                    else
                    {
                        return "排队";
                    }
                }
                else if (value1 == 2)
                {
                    return "离线";
                }
            }
            catch (Exception)
            {
            }
            // Status codes other than 0, 1 and 2 reach this line and show nothing.
            return string.Empty;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("DoctorOnlineAndQueueMultiConverter ConvertBack 还未实现");
        }
    }
}
