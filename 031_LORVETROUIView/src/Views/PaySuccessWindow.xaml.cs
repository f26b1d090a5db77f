/*
 * Shows the payment-success dialog. It closes on its button or automatically when a timeout status
 * is broadcast on the MvvmLight Messenger under the "ERPPayStatus" token.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LORVETRO.UI.View.ViewMode.DrugstoreCenter;
using GalaSoft.MvvmLight.Messaging;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// PaySuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PaySuccessWindow : Window
    {
        public PaySuccessWindow()
        {
            InitializeComponent();
            // The registration stays active until Window_Unloaded removes it.
            Messenger.Default.Register<ERPPayStatusEnum>(this, "ERPPayStatus", OnPay);
        }

        void OnPay(ERPPayStatusEnum status)
        {
            // Dispatcher.Invoke runs the check on the window's UI thread whatever thread sent the
            // message. Success and failure statuses are ignored here.
            Dispatcher.Invoke(new Action(() =>
            {
                if (status == ERPPayStatusEnum.timeout || status == ERPPayStatusEnum.PayTimeOut)
                {
                    Close();
                }
            }));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<ERPPayStatusEnum>(this, "ERPPayStatus", OnPay);
            Messenger.Default.Unregister<ERPPayStatusEnum>(this, "ERPPayStatus", OnPay);
        }
    }
}
