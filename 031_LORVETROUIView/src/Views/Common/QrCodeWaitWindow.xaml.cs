/*
 * Shows a waiting window whose cancel button runs the action passed to the constructor. Clicks on
 * the mask are ignored.
 */
using System;
using System.Windows;


namespace LORVETRO.UI.View.Views.Common
{
    /// <summary>
    /// QrCodeWaitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QrCodeWaitWindow : Window
    {
        /// <summary>
        /// Holds the constructor's action. A null action leaves it null, and the cancel click then
        /// does nothing.
        /// </summary>
        public Action CancleBtnClickEvent;

        public QrCodeWaitWindow(Action cancleEvent)
        {
            InitializeComponent();
            CancleBtnClickEvent += cancleEvent;
        }

        private void mask_click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void cancle_click(object sender, RoutedEventArgs e)
        {
            CancleBtnClickEvent?.Invoke();
        }
    }
}
