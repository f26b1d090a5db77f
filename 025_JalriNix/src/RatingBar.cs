/*
 * A horizontal row of five star TextBlocks, tagged 1 to 5. Clicking a star sets Value to its tag,
 * and any change to Value, from a click or from a two-way binding, recolours the stars through
 * OnValueChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalriNix
{
    /// <summary>
    /// 评分星条：五颗星，点击第 n 颗星时 Value 为 n
    /// </summary>
    public class RatingBar : StackPanel
    {
        private const int StarCount = 5;

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(RatingBar),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public RatingBar()
        {
            Orientation = Orientation.Horizontal;
            for (int i = 1; i <= StarCount; i++)
            {
                var star = new TextBlock { Text = "★", FontSize = 40, Margin = new Thickness(4), Tag = i, Cursor = Cursors.Hand };
                // The Tag carries the star's number, so one handler serves all five stars.
                star.MouseLeftButtonUp += (s, e) => Value = (int)((FrameworkElement)s).Tag;
                Children.Add(star);
            }
            // Colours the stars for the default of 0, because the change callback does not fire
            // for a default value.
            ShowValue();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RatingBar)d).ShowValue();
        }

        private void ShowValue()
        {
            // Star n turns orange when n <= Value + 0.5, so Value rounds half up: 2.5 lights 3
            // stars, 2.4 lights 2, and 0 lights none.
            foreach (FrameworkElement star in Children)
            {
                ((TextBlock)star).Foreground = (int)star.Tag <= Value + 0.5 ? Brushes.Orange : Brushes.LightGray;
            }
        }
    }
}
