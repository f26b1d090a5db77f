/*
 * Two WPF binding converters. ListCountConvert turns an item and the collection holding it into a
 * 1-based position label such as "3.", for numbering rows. AgeMonthConverter turns a count of
 * months into text in years (岁) and months (月). Neither supports converting back: one returns null
 * and the other throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SyreTia.Utility
{
    /// <summary>
    /// 多数是List带下标的条件转化，主要包括Grid带下标的序列
    /// </summary>
    public class ListCountConvert : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// values[0] is the item to find and values[1] is the collection to search.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int defaultValue = -1;
            if (values == null || values.Length < 2)
            {
                // With fewer than two bindings the result is the int -1, not the "-1." text
                // returned at the end.
                return defaultValue;
            }
            try
            {
                //当前对象
                var current = values[0];
                //对象集
                var all = values[1];
                if (all != null)
                {
                    // Covariance does not apply to value-type collections such as List<int>, so
                    // the cast gives null for them and the result is "-1.".
                    var items = all as IEnumerable<object>;

                    if (items != null)
                    {
                        var count = items.Count();
                        var ind = 0;
                        foreach (var item in items)
                        {
                            ind++;
                            // On object this == compares references, so a boxed copy with an equal
                            // value does not match. With duplicate references, the first position
                            // wins.
                            if (item == current)
                            {
                                return ind.ToString() + ".";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // Reached when the item is not found, the collection is null or not enumerable as
            // objects, or an exception occurs.
            return defaultValue.ToString() + ".";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// 婴幼儿年月绑定器
    /// </summary>
    public class AgeMonthConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {//月龄数量
                // The value goes through ToString and is floored, so 25.7 becomes 25. A null value
                // throws and lands in the catch below.
                int month = (int)Math.Floor(double.Parse(value.ToString()));
                if (month < 0)
                {
                    return "";
                }
                StringBuilder strBuilder = new StringBuilder();
                //转成“XX岁”形式
                int age = month < 12 ? 0 : month / 12;
                if (age > 0)
                {
                    strBuilder.Append(age);
                    strBuilder.Append("岁");
                }
                //转成“XX月”形式
                int m = month < 12 ? month : month % 12;
                if (m > 0)
                {
                    strBuilder.Append(m);
                    strBuilder.Append("月");
                }
                return strBuilder.ToString();
            }
            catch (Exception ex)
            {
                // On an unparsable value the input is passed through unchanged.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
