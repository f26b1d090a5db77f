/*
 * An IValueConverter for one-way use that is true once the bound page number has reached the page
 * the parameter marks.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LORVETRO.UI.View.Component.Converters
{
    /// <summary>
    /// 页码转选中/可用：ConverterParameter 为“页码+0.5”（如第1页为1.5），当前页码大于 参数-1（已翻到该页）时为 true
    /// </summary>
    public class RadioButtonIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double index;
            double mark;
            if (value == null || parameter == null
                || !double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out index)
                || !double.TryParse(parameter.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out mark))
            {
                // A null or non-numeric value or parameter gives false instead of an error.
                return false;
            }
            // For page 1 the parameter is 1.5: index 1 gives 1 > 0.5, which is true, and index 0
            // gives false. Invariant parsing keeps "1.5" valid under any culture.
            return index > mark - 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
