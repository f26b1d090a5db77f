/*
 * Shows a given image in a window. Clicking either the mask or the close button closes it.
 */
using System.Windows;
using System.Windows.Media;


namespace LORVETRO.UI.View.Views.Common
{
    /// <summary>
    /// QrCodeDisplayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QrCodeWindow : Window
    {
        ImageSource img;

        public QrCodeWindow(ImageSource _img)
        {
            // Stored before InitializeComponent, and later copied into the qrcode image by
            // Window_Initialized.
            img = _img;

            InitializeComponent();

        }

        private void mask_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

        private void Window_Initialized(object sender, System.EventArgs e)
        {
            qrcode.Source = img;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
