/*
 * A bool-to-Visibility converter that can be written inline as a markup extension, with the two
 * Visibility results set per use through True and False.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace LORVETRO.UI.Component.Extension
{
    /// <summary>
    /// 布尔转可见性，可在 XAML 中直接作为标记扩展使用：{ce:BooleanToVisibilityConverter True='Collapsed', False='Visible'}
    /// </summary>
    public class BooleanToVisibilityConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// 值为 true 时的可见性
        /// </summary>
        public Visibility True { get; set; } = Visibility.Visible;

        /// <summary>
        /// 值为 false（或不是 true）时的可见性
        /// </summary>
        public Visibility False { get; set; } = Visibility.Collapsed;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself makes each XAML use its own converter instance, carrying that use's
            // True and False settings.
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-bool value maps to False.
            return value is bool && (bool)value ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Gives true only for the exact Visibility set as True. With True='Collapsed',
            // Collapsed converts back to true and Visible to false.
            return value is Visibility && (Visibility)value == True;
        }
    }
}
