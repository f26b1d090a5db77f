/*
 * Maps a consult type to a label: 1 gives the doctor label, and every other value gives the
 * pharmacist label.
 */
using System;
using System.Windows.Data;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// 咨询类型转换器（1 为医生，其余为药师）
    /// </summary>
    public class DoctorTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A null value throws here, and the catch returns the pharmacist label. Text that
                // does not parse becomes 0 and also gives the pharmacist label.
                string type = value.ToString();
                int i = 0;
                int.TryParse(type, out i);
                if (i == 1)
                    return "咨询医生：";
                return "咨询药师：";
            }
            catch (System.Exception)
            {
                return "咨询药师：";
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
