/*
 * Gives refusal text only when values[0] is 2: values[1] is prefixed with a label.
 */
using System;
using System.Windows.Data;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// 拒方原因转换器
    /// </summary>
    public class DoctorRefuseReasonConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string reason = "";
            try
            {
                int dis = (int)value[0];
                // Any value other than 2 returns null, so no text shows.
                if (dis != 2)
                    return null;
                // A value that is not a string gives null, and an empty string stays empty. For
                // example, "过敏" becomes "拒方原因：过敏".
                reason = value[1] as string;
                if (!string.IsNullOrEmpty(reason))
                    reason = "拒方原因：" + reason;
            }
            catch (System.Exception)
            {
            }
            // If the unboxing fails, the catch leaves reason as "" and that is returned.
            return reason;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("PartyNumberConverter 不能反向绑定");
        }
    }
}
