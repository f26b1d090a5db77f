/*
 * Turns a pharmacist audit status string into a button Visibility for WPF binding. Only the exact
 * string "1" gives Visible. Null, empty, any other text or a non-string value gives Hidden, so the
 * element keeps its layout space.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using LORVETRO.UI.View.ViewModel;

namespace JalriNix
{
    #region 推药处方药师审核状态到按钮显示的状态
    public class AuditStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string status = value as string;
                if (!string.IsNullOrEmpty(status))
                {
                    if (status == "1")
                        return Visibility.Visible;
                }
            }
            catch (Exception)
            {
                return Visibility.Hidden;
            }
            return Visibility.Hidden;
        }

        /// <summary>
        /// Binding is one-way only: any attempt to write back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion
}
