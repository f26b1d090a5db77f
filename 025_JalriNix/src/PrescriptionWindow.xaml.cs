/*
 * Shows a prescription web page inside a frame; when loading fails, it logs the error and shows
 * the message in place of the page. The button only closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalriNix
{
    /// <summary>
    /// PrescriptionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrescriptionWindow : Window
    {
        public PrescriptionWindow(string url)
        {
            InitializeComponent();
            errTips.Visibility = Visibility.Hidden;
            webFrame.Navigate(new Uri(url));
            webFrame.NavigationFailed += (s, e) => {
                // Marking the failure handled stops it from becoming an unhandled navigation
                // exception.
                e.Handled = true;
                App.OSSLog.Info(e.Exception.Message);
                errTips.Visibility = Visibility.Visible;
                errTips.Text = e.Exception.Message;
            };
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
