/*
 * Shows a start and end date dialog as a full-size overlay on its owner window and hands the two
 * chosen values back through a callback. ShowDialog rebuilds the content into a grid with a dimmed
 * backdrop before showing the window modally. OK closes the window and then invokes the callback;
 * Cancel or a click on the backdrop only closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// DatePickerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DatePickerWindow : Window
    {
        /// <summary>
        /// Receives the two Value strings when OK is clicked. It is invoked with no null check, so
        /// it must be assigned before the dialog is shown.
        /// </summary>
        public Action<string, string> SelectDateCallback;
        public DatePickerWindow()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            SelectDateCallback.Invoke(this.StartDate.Value, this.EndDate.Value);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void SetStartDate(DateTime date)
        {
            this.StartDate.DisplayDate = date;
        }

        public void SetEndDate(DateTime date)
        {
            this.EndDate.DisplayDate = date;
        }

        /// <summary>
        /// This hides Window.ShowDialog with new, so the overlay is built only when the call is
        /// made through a DatePickerWindow reference. The content is pinned to the window's
        /// designed size before the window is stretched to match the owner.
        /// </summary>
        public new bool? ShowDialog()
        {
            var container = this.Content as FrameworkElement;
            container.Width = this.Width;
            container.Height = this.Height;
            this.Owner = this.Owner ?? Application.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }
            var border = new Border()
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3,
            };
            border.MouseUp += (s, e) => { this.Close(); };
            // Detaches the original content from the window's logical tree so the new grid can
            // take it. The backdrop is added first, so the content is drawn above it.
            this.RemoveLogicalChild(container);

            var grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(container);
            this.Content = grid;
            return base.ShowDialog();
        }
    }
}
