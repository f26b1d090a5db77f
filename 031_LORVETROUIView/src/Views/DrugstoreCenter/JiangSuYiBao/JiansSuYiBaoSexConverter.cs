/*
 * Turns a sex code into display text for one-way bindings, comparing the value's ToString, so 1
 * and "1" both match. A null value gets its own "not stated" text. "1" and "2" map to male and
 * female. "0" and every other value give the unknown text. ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace LORVETRO.UI.View.Views.DrugstoreCenter.JiangSuYiBao
{
   public class JiansSuYiBaoSexConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return "未说明性别";
            }

            string str = value.ToString();
            if (str == "0")
            {
                return "未知性别";
            }
            else if (str == "1")
            {
                return "男";
            }
            else if (str == "2")
            {
                return "女";
            }
            return "未知性别";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
