/*
 * An attached property that sets a TextBlock's TextTrimming and turns its tooltip on only while
 * the text does not fit. Setting a trimming hooks SizeChanged, and each resize measures the full
 * text against the available width and switches ToolTipService.IsEnabled to match.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.Component.Extension
{
    /// <summary>
    /// TextBlock 扩展：ToolTipTrimming 设置文本截断方式，文本被截断时才显示提示
    /// </summary>
    public static class TextBlockExtension
    {
        public static readonly DependencyProperty ToolTipTrimmingProperty =
            DependencyProperty.RegisterAttached("ToolTipTrimming", typeof(TextTrimming), typeof(TextBlockExtension),
                new PropertyMetadata(TextTrimming.None, OnToolTipTrimmingChanged));

        public static TextTrimming GetToolTipTrimming(DependencyObject obj)
        {
            return (TextTrimming)obj.GetValue(ToolTipTrimmingProperty);
        }

        public static void SetToolTipTrimming(DependencyObject obj, TextTrimming value)
        {
            obj.SetValue(ToolTipTrimmingProperty, value);
        }

        private static void OnToolTipTrimmingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock == null)
            {
                return;
            }
            textBlock.TextTrimming = (TextTrimming)e.NewValue;
            // Detaching first keeps repeated changes from attaching the handler twice; removing a
            // handler that was never attached does nothing.
            textBlock.SizeChanged -= TextBlock_SizeChanged;
            // For None the handler stays detached, and the tooltip keeps whatever enabled state it
            // last had.
            if (textBlock.TextTrimming != TextTrimming.None)
            {
                textBlock.SizeChanged += TextBlock_SizeChanged;
            }
        }

        private static void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var textBlock = (TextBlock)sender;
            var formatted = new FormattedText(textBlock.Text ?? "", CultureInfo.CurrentUICulture, textBlock.FlowDirection,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize, textBlock.Foreground, VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);
            // Measures the text as one unwrapped line in the TextBlock's font against the width
            // inside its padding. Text 120 wide with ActualWidth 110 and padding 5 + 5 gives 120 >
            // 100, so it counts as trimmed.
            bool trimmed = formatted.Width > textBlock.ActualWidth - textBlock.Padding.Left - textBlock.Padding.Right;
            // This only turns the tooltip on or off; the ToolTip content itself must be set on the
            // TextBlock. A Text change that leaves the size unchanged is not rechecked.
            ToolTipService.SetIsEnabled(textBlock, trimmed);
        }
    }
}
