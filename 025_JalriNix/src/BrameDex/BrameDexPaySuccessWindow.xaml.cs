/*
 * Shows a payment-success message as an overlay on the owner window; it closes from its OK button
 * or by tapping the dimmed backdrop.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// BrameDexPaySuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BrameDexPaySuccessWindow : Window
    {
        public BrameDexPaySuccessWindow()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        public new void Show()
        {
            // Follows the same overlay steps as the payment window. The 600 by 400 content is
            // pinned to its declared size, and the window takes the owner's size or maximized
            // state. A 30 percent black backdrop goes under the content, after RemoveLogicalChild
            // frees the content to join the new grid.
            var container = Content as FrameworkElement;
            container.Width = Width;
            container.Height = Height;
            Owner = Owner ?? Application.Current.MainWindow;

            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border back = new Border();
            back.Width = Owner.ActualWidth;
            back.Height = Owner.ActualHeight;
            back.Background = Brushes.Black;
            back.Opacity = 0.3;
            back.MouseUp += (s, e) => Close();

            RemoveLogicalChild(container);

            Grid children = new Grid();
            children.Children.Add(back);
            children.Children.Add(container);
            Content = children;
            base.Show();
        }
    }
}
