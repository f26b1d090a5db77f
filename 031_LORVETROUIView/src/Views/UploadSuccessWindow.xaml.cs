/*
 * Modal message window. ShowDialog sizes the window to its owner, places a translucent black mask
 * under the designed content, and the button closes it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// UploadSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UploadSuccessWindow : Window
    {
        public UploadSuccessWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the default constructor, so InitializeComponent has created promptText before
        /// the message is assigned.
        /// </summary>
        public UploadSuccessWindow(string message):this()
        {
            promptText.Text = message;
        }

        public new bool? ShowDialog()
        {
            var content = this.Content as FrameworkElement;
            content.Width = this.Width; content.Height = this.Height;
            // Falls back to the application's main window, so the sizing below always has an
            // owner.
            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                // A maximized owner yields a maximized dialog; otherwise the dialog copies the
                // owner's rendered size, so a 1024×768 owner gives a 1024×768 dialog.
                WindowState = WindowState.Maximized;
            }
            else
            { this.Height = Owner.ActualHeight; this.Width = Owner.ActualWidth; }
            var mask = new Border();
            // The mask takes the owner's rendered size, not this window's designed size.
            mask.Width = Owner.ActualWidth;
            mask.Height = Owner.ActualHeight;
            mask.Background = Brushes.Black;
            mask.Opacity = 0.3;
            // The content is detached as a logical child before being reparented into the grid.
            this.RemoveLogicalChild(content);

            var grid = new Grid();
            grid.Children.Add(mask);
            grid.Children.Add(content);
            this.Content = grid;
            return base.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
