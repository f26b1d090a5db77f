/*
 * Modal window for binding a prescription to a phone, hosting an InputControl over a dimmed
 * backdrop. busiId and code must be set before the window loads, because Window_Loaded copies them
 * into the control and puts busiId into the QR code link.
 */
using SyreTia.Log;
using JalriNix.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalriNix
{
    /// <summary>
    /// PhoneBindWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneBindWindow : Window
    {
        public PhoneBindWindow()
        {
            this.InitializeComponent();
        }
        public new bool? ShowDialog()
        {
            FrameworkElement frameworkElement = (this.Content as FrameworkElement);

            frameworkElement.Width = this.Width;
            frameworkElement.Height = this.Height;

            // Unlike the recipe check dialog, this keeps an owner set by the caller; the main
            // window becomes owner only when none is set.
            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }

            Border border = new Border();
            border.Width = Owner.ActualWidth;
            border.Height = Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3;
            border.MouseUp += (s, e) => this.Close();
            this.RemoveLogicalChild(frameworkElement);
            Grid grid = new Grid();

            grid.Children.Add(border);
            grid.Children.Add(frameworkElement);
            this.Content = grid;
            return base.ShowDialog();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            inputControl.busiId =busiId;
            inputControl.code = code;

            var Qrcode_http_url = AppNetConfigSetting.GetValue("QrcodeServie");
            // With no QR service configured, the QR image is left as it is.
            if (string.IsNullOrEmpty(Qrcode_http_url)) return;
            // Adds a missing trailing slash so that app.jsp joins the base as a path segment,
            // whether or not the config value ends in '/'.
            if (Qrcode_http_url[Qrcode_http_url.Length - 1] != '/') Qrcode_http_url += '/';
            var Qrcode_http_url2 = string.Format("{0}app.jsp?fendavel.chufang={1}&storeId={2}", Qrcode_http_url, busiId, AppConfigSetting.GetValue("storeID"));

            SyreTia.Log.PelveNo.Instance.WriteLog("PhoneBindWindow Url:" + Qrcode_http_url2);
            // Draws the link as a 230 by 230 QR image for the customer to scan.
            inputControl.QrCode.Source = QrcodeHelper.CreateQrCode(Qrcode_http_url2, 230, 230);
        }
        public long busiId;
        public string code;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
