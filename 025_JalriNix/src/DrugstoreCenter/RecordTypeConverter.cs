/*
 * Turns two bound integers into a status label. values[0] is checked first: negative, 1 and 2 give
 * fixed labels. Only then does values[1] give the review state.
 */
using System;
using System.Windows.Data;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// 状态转换器
    /// </summary>
    public class RecordTypeConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The (int) cast only unboxes a boxed int. A null, a long or a string throws, and
                // the catch returns "未知状态".
                int dis = (int)value[0];
                if (dis < 0)
                    return "未知状态";
                else if (dis == 1)
                    return "医生未开方";
                else if (dis == 2) return "医生拒方";
                // This is reached only when dis is 0 or above 2. For example, dis 0 with state 1
                // gives "已通过". A state outside 0–2 falls through to "未知状态".
                int state = (int)value[1];
                if (state == 0)
                    return "未审核";
                else if (state == 1)
                    return "已通过";
                else if (state == 2)
                    return "未通过";
            }
            catch (System.Exception)
            {
            }
            return "未知状态";
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always throws, so the binding must run one way.
            throw new NotSupportedException("PartyNumberConverter 不能反向绑定");
        }
    }
}
