/*
 * Shows a modal dialog that covers its owner with a dimmed layer and closes on a click on that
 * layer or on the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using LORVETRO.UI.View;
using LORVETRO.Trade.Interface;
using JalriNix.BrameDex.Common;


namespace JalriNix.FamousDoctor
{
    /// <summary>
    /// PaySuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PaySuccessWindow : Window
    {
        public PaySuccessWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Hides Window.ShowDialog with new, so the masking runs only when called through a
        /// PaySuccessWindow reference. The content keeps the window's designed size while the
        /// window grows to the owner's size.
        /// </summary>
        public new bool? ShowDialog()
        {
            var content = Content as FrameworkElement;
            content.Width = Width;
            content.Height = Height;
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
            var masker = new Border();
            masker.Width = Owner.ActualWidth;
            masker.Height = Owner.ActualHeight;
            masker.Background = Brushes.Black;
            masker.Opacity = 0.3;
            masker.MouseUp += (s, e) => Close();
            // Detaches content from the window first, since an element can have only one logical
            // parent and adding it to the grid would otherwise throw.
            RemoveLogicalChild(content);
            var root = new Grid();
            root.Children.Add(masker);
            root.Children.Add(content);
            Content = root;
            return base.ShowDialog();
        }
    }
}
