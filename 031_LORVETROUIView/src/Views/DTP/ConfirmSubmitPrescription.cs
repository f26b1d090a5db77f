/*
 * Shows a yes/no confirmation as a modal window that covers its owner with a translucent black
 * backdrop and reports the choice through DialogResult. The custom ShowDialog sizes the window to
 * the owner, puts the declared content over the backdrop and opens the dialog. Window_Loaded
 * re-enables both buttons, and each click disables its own button before setting the result.
 */
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views.DTP
{
    public partial class ConfirmSubmitPrescription : Window
    {
        public ConfirmSubmitPrescription()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Hides Window.ShowDialog, so a call made through a Window-typed reference skips the
        /// backdrop setup. Content must be a FrameworkElement; it keeps the window's design size
        /// while the window itself is stretched to the owner.
        /// </summary>
        public new bool? ShowDialog()
        {
            var x = Content as FrameworkElement;
            x.Width = Width;
            x.Height = Height;
            this.Owner = Owner ?? System.Windows.Application.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }
            var b = new Border
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = System.Windows.Media.Brushes.Black,
                Opacity = 0.3,
            };
            // The content has to leave the window's logical tree first, because WPF refuses to add
            // an element that still has a logical parent to the grid.
            this.RemoveLogicalChild(x);
            var grid = new Grid();
            grid.Children.Add(b);
            grid.Children.Add(x);
            Content = grid;
            return base.ShowDialog();
        }

        private void no_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window, and disabling the button first stops a
            // second click from landing while it closes.
            no.IsEnabled = false;
            this.DialogResult = false;          
        }

        private void yes_Click(object sender, RoutedEventArgs e)
        {
            yes.IsEnabled = false;
            this.DialogResult = true;         
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            yes.IsEnabled = true;
            no.IsEnabled = true;
        }
    }
}
