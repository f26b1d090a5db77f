/*
 * A TextBox subclass with its own default style key that exposes Watermark and WatermarkStyle as
 * dependency properties. Both are registered as attached properties, so they can also be set on
 * other elements. When Watermark is set on a PasswordBox, it hooks PasswordChanged, and each
 * change shows the template's WatermarkTextBlock while the password is empty and hides it
 * otherwise. On any other element, this TextBox included, a Watermark change runs no code.
 */
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// Tells tools that a style assigned to WatermarkStyle targets TextBlock.
    /// </summary>
    [StyleTypedProperty(Property = "WatermarkStyle", StyleTargetType = typeof(TextBlock))]
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkStyleProperty =
            DependencyProperty.RegisterAttached(
                "WatermarkStyle",
                typeof(Style),
                typeof(WatermarkTextBox)
                );
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached(
                "Watermark",
                typeof(string),
                typeof(WatermarkTextBox),
                new FrameworkPropertyMetadata(OnWatermarkChanged)
                );


        static WatermarkTextBox()
        {
            // Default style lookup uses this type, so a theme style keyed to WatermarkTextBox
            // applies instead of the TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }



        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public Style WatermarkStyle
        {
            get { return (Style)GetValue(WatermarkStyleProperty); }
            set { SetValue(WatermarkStyleProperty, value); }
        }


        public static Style GetWatermarkStyle(DependencyObject obj)
        {
            return (Style)obj.GetValue(WatermarkStyleProperty);
        }

        public static void SetWatermarkStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(WatermarkStyleProperty, value);
        }


        public static string GetWatermark(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }


        private static void OnWatermarkChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

            var obj = sender as PasswordBox;
            if (obj == null)
            {
                return;
            }


            // PasswordChanged 不会引发对象值的变化
            obj.PasswordChanged -= OnPasswordChanged;
            // Removing before adding keeps a single handler however many times Watermark changes.
            obj.PasswordChanged += OnPasswordChanged;

        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {

            PasswordBox passwordBox = sender as PasswordBox;

            // FindName looks in the applied template; if no element has that name, the watermark
            // is left alone.
            var textBlock = passwordBox.Template.FindName("WatermarkTextBlock", passwordBox) as TextBlock;
            if (textBlock != null)
            {
                // Hidden, unlike Collapsed, keeps the text block's layout space, and
                // SecurePassword.Length gives the length without reading the password as a string.
                textBlock.Visibility = passwordBox.SecurePassword.Length == 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
}
