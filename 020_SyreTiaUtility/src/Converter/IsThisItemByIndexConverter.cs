/*
 * Tells a multi-binding whether an item is the one at a given index of a collection: values[0] is
 * the item, values[1] the collection, and values[2] the int index. Any failed check or exception
 * yields false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;

namespace SyreTia.Utility.Converter
{
    public class IsThisItemByIndexConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values.Length < 3)// 输入检查
                {
                    return false;
                }
                object item = values[0];
                if (item == null)
                {
                    return false;
                }
                // The as-cast needs a collection of reference types. A list of value types gives
                // null, which leaves itemList empty, so every index fails the range check.
                var sourceCollection = values[1] as IEnumerable<object>;
                List<object> itemList = new List<object>();
                if (sourceCollection != null)
                {
                    foreach (var obj in sourceCollection)
                    {
                        itemList.Add(obj);
                    }
                }
                if (itemList == null)
                {
                    return false;
                }
                // values[2] must be a boxed int; any other type throws on the unbox, and the
                // result is false.
                int index = (int)values[2];
                if (index < 0 || index >= itemList.Count) //判断索引是否合理
                {
                    return false;
                }
                object item2 = itemList[index];
                // The comparison is by reference, so the result is true only when the very same
                // instance sits at that index.
                return item == item2;
            }
            catch (Exception)
            {
            }
            return false;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("IsThisItemByIndexConverter ConvertBack 还未实现");
        }
    }
}
