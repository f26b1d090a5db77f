/*
 * Displays a RecordTypeItem by its Name and returns null for null or any other type; ConvertBack
 * throws, so the binding must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LORVETRO.UI.View.Views.DrugstoreCenter.JiangSuYiBao
{
    /// <summary>
    /// 江苏医保，记录类型，ComboBoxItem用的值转换器
    /// </summary>
    public class RecordTypeItemConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as RecordTypeItem)?.Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
