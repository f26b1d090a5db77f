/*
 * Shows a modal payment window for a store: its unit price, name and address, a choice between two
 * payment icons, and three panels that switch as messages arrive. Each load starts on the
 * selection panel. A successful "ERPGetQrcode" message swaps it for the QR-code panel, and a
 * success on "ERPPayStatus" swaps that for the status panel. Both timeout statuses close the
 * window, and a failure only shows a prompt. The unit price is also pushed into the ERPPayVM taken
 * from the service locator. ShowDialog puts the content over a dimmed backdrop that covers the
 * owner, and unloading runs CloseCallBack.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LORVETRO.UI.View.ViewMode.DrugstoreCenter;
using GalaSoft.MvvmLight.Messaging;
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Threading;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using SyreTia.Log;

namespace LORVETRO.UI.View.Views.DrugstoreCenter
{
    /// <summary>
    /// ERPPay.xaml 的交互逻辑
    /// </summary>
    public partial class ERPPay : Window
    {
        public ERPPay(double unitPrice, string storeName, string storeAddr)
        {
            InitializeComponent();
            
            // `this.` is needed here because the constructor parameter unitPrice hides the named
            // text element of the same name.
            this.unitPrice.Text = unitPrice.ToString();
            // 视图模型的总价 = 此单价 × 所选月数
            CommonServiceLocator.ServiceLocator.Current.GetInstance<ERPPayVM>().UnitPrice = unitPrice;
            this.StoreName.Text = storeName;
            this.StoreAddr.Text = storeAddr;

            // Both registrations use this window as recipient, so the single Unregister(this) on
            // Closed removes them together; status values other than the four tested here are
            // ignored.
            Messenger.Default.Register<ERPPayStatusEnum>(this, "ERPPayStatus", status =>
            {
                if (status== ERPPayStatusEnum.success)
                {
                    this.scanQrCodeGrid.Visibility = Visibility.Collapsed;
                    this.showStatusGrid.Visibility = Visibility.Visible;
                }
                else if (status== ERPPayStatusEnum.timeout)
                {
                    Close();
                }
                else if(status== ERPPayStatusEnum.failure)
                {
                   // On failure the QR-code panel stays visible and the window stays open; only a
                   // prompt is shown.
                   PromptWindow2.Instance.SetPromptText("支付失败！", null, "确定");
                }
                else if(status== ERPPayStatusEnum.PayTimeOut)
                {
                    Close();
                }
            });
            // Only Success and other are handled; for other, the text carried in the message is
            // shown as the prompt.
            Messenger.Default.Register<GetQrcodeResultMessenge>(this, "ERPGetQrcode", messenge => {
                if (messenge.status== ERPGetQrcodeResultEnum.Success)
                {
                    ShowQrcode();
                }
                else if (messenge.status == ERPGetQrcodeResultEnum.other)
                {
                    PromptWindow2.Instance.SetPromptText(messenge.messenge, null, "");
                }
            });

            // Removing the registrations on close stops later status or QR-code messages from
            // touching a closed window.
            this.Closed += (s, e) => Messenger.Default.Unregister(this);

            // Starts with no callback; anything assigned after construction is run by
            // Window_Unloaded.
            CloseCallBack = null;
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Declared with `new`, so it hides Window.ShowDialog: the backdrop wrapping happens only
        /// when the call is made through an ERPPay-typed reference.
        /// </summary>
        public new bool? ShowDialog()
        {
            // The content takes the window's design size before the window is stretched to the
            // owner, so the panel keeps its own size inside the larger window.
            var content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;
            // Falls back to the application's main window when no owner was set.
            this.Owner = this.Owner ?? Application.Current.MainWindow;
            // A maximized owner makes this window maximized too; otherwise it copies the owner's
            // actual size, so in both cases it covers the owner.
            if (this.Owner.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }
            // A black layer at 0.3 opacity, sized to the owner, dims what is behind the panel; a
            // mouse press on it closes the window.
            var border = new Border()
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = System.Windows.Media.Brushes.Black,
                Opacity = 0.3
            };
            border.MouseDown += (s, e) =>
            {
                Close();
               
            };
            // An element can have only one logical parent, so the content is detached from the
            // window before it is added to the new grid.
            this.RemoveLogicalChild(content);
            Grid grid = new Grid();
            // The backdrop is added first so the content sits above it; presses on the content
            // reach the content rather than the backdrop.
            grid.Children.Add(border);
            grid.Children.Add(content);
            this.Content = grid;
            return base.ShowDialog();
        }

        /// <summary>
        /// The two payment buttons toggle the icons so that exactly one of them is visible at a
        /// time.
        /// </summary>
        private void zhifubao_Click(object sender, RoutedEventArgs e)
        {
            ZhiFuBaoIcon.Visibility = Visibility.Visible;
            WechatIcon.Visibility = Visibility.Collapsed;
        }

        private void wechat_Click(object sender, RoutedEventArgs e)
        {
            ZhiFuBaoIcon.Visibility = Visibility.Collapsed;
            WechatIcon.Visibility = Visibility.Visible;
        }

        #region ERP支付
        public System.Action CloseCallBack;

        /// <summary>
        /// Every load resets the panels to the payment-selection view, whatever state the window
        /// was in before.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            selectPayGrid.Visibility = Visibility.Visible;
            scanQrCodeGrid.Visibility = Visibility.Collapsed;
            showStatusGrid.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Called by the QR-code message handler; it leaves the status panel as it is.
        /// </summary>
        public void ShowQrcode()
        {
            selectPayGrid.Visibility = Visibility.Collapsed;
            scanQrCodeGrid.Visibility = Visibility.Visible;
         
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs when the window is unloaded, which follows every close path: the buttons, the
        /// backdrop and the timeout statuses.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseCallBack?.Invoke();
        }
    }
}
