/*
 * Modal three-choice prompt about unreviewed prescriptions. Each button closes the window and then
 * invokes its matching callback. ShowDialog wraps the designed content in a grid over a
 * translucent black mask and maximizes the window, so the area behind the dialog is dimmed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// UnauditedPrescriptionHandleConfirm.xaml 的交互逻辑
    /// </summary>
    public partial class UnauditedPrescriptionHandleConfirm : Window
    {
        /// <summary>
        /// Callers assign these callbacks before showing the window; any left null is skipped.
        /// </summary>
        public Action NoMoreReminders = null;

        public Action GoToHandle = null;

        public Action Cancle = null;

        public UnauditedPrescriptionHandleConfirm()
        {
            InitializeComponent();
        }

        private void NoPromptBtn_Click(object sender, RoutedEventArgs e)
        {
            // Close runs first, so the callback runs with this window already closed.
            this.Close();
            NoMoreReminders?.Invoke();
        }

        private void HandleBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            GoToHandle?.Invoke();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            Cancle?.Invoke();
        }

 
        public new bool? ShowDialog()
        {
            var content = this.Content as FrameworkElement;
            // The content is pinned to the window's designed size so it does not stretch when the
            // window maximizes.
            content.Width = this.Width; content.Height = this.Height;
            this.WindowState = WindowState.Maximized;
            var mask = new Border();
            mask.Background = Brushes.Black;
            mask.Opacity = 0.3;
            // The content must be detached as this window's logical child before it is added to
            // the grid, because an element can have only one logical parent.
            this.RemoveLogicalChild(content);

            var grid = new Grid();
            grid.Children.Add(mask);
            // The mask is added first, so the content draws above it.
            grid.Children.Add(content);
            this.Content = grid;
            return base.ShowDialog();
        }
    }
}
