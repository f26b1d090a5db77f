/*
 * A ScrollViewer whose content is a TextBlock built in the constructor. That TextBlock is bound to
 * the viewer's own Text, TextAlignment and TextWrapping properties, so setting these on the viewer
 * restyles the text. It scrolls vertically when the text is taller than the viewport.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LORVETRO.UI.Component
{
    /// <summary>
    /// 可滚动的文本：ScrollViewer 内显示 Text，文本超出高度时可滚动
    /// </summary>
    public class TextScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextScrollViewer), new PropertyMetadata(null));

        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(TextScrollViewer), new PropertyMetadata(TextAlignment.Left));

        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(TextScrollViewer), new PropertyMetadata(TextWrapping.NoWrap));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public TextScrollViewer()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            // With horizontal scrolling disabled, the TextBlock is limited to the viewport width.
            // TextWrapping Wrap then wraps long lines, while the NoWrap default cuts them off at
            // the edge.
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

            var textBlock = new TextBlock();
            // Source = this binds to the viewer itself, not to its DataContext. If Content is
            // later replaced from outside, these bindings no longer drive what is shown.
            textBlock.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            textBlock.SetBinding(TextBlock.TextAlignmentProperty, new Binding("TextAlignment") { Source = this });
            textBlock.SetBinding(TextBlock.TextWrappingProperty, new Binding("TextWrapping") { Source = this });
            Content = textBlock;
        }
    }
}
