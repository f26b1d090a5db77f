/*
 * A modal picker for a delivery mode. When the window loads, it fetches the modes from the trade
 * service and binds them to the list. A click on an item's button writes that mode into the
 * ConfirmDrugOrderVM resolved from the service locator and closes the window with a true result.
 * ShowDialog replaces the window content with a grid: a dimmed layer, sized to the owner, sits
 * behind the original content, and clicking the dimmed layer closes the window. ShowDialog is
 * declared with new, so the overlay is only built when the call is made through this type; a call
 * through a Window reference runs the base method.
 */
using DradaRio.Business;
using LORVETRO.Trade.DTP.Entries;
using LORVETRO.Trade.DTP.Entries.RequestEntry;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using LORVETRO.APP.IocFactory;
using SyreTia.Log;

namespace LORVETRO.UI.View.Views.DTP
{
    /// <summary>
    /// SelectDeliveryModeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDeliveryModeWindow : Window
    {
        /// <summary>
        /// Stays null until GetDeliveryMode gets a code "200" response. On an error or any other
        /// code, the list is bound to null and shows nothing.
        /// </summary>
        List<DeliveryMode2> deliveryModes;
        public SelectDeliveryModeWindow()
        {
            InitializeComponent();
        }

        public new bool? ShowDialog()
        {
            // The XAML root content must be a FrameworkElement. It is pinned to the window's
            // design size before the window grows to the owner's size, so the panel keeps that
            // size inside the larger grid.
            FrameworkElement frameElement = Content as FrameworkElement;
            frameElement.Width = this.Width;
            frameElement.Height = this.Height;
            Owner = Owner ?? Application.Current.MainWindow;
            // A maximized owner is matched by maximizing. Otherwise the owner's rendered size is
            // copied, but the window's position is not changed.
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }
            // The 0.3-opacity black border is added to the grid before the content, so it renders
            // underneath the content. Only clicks outside the content reach it.
            Border gridContainer = new Border();
            gridContainer.Width = Owner.ActualWidth;
            gridContainer.Height = Owner.ActualHeight;
            gridContainer.Background = Brushes.Black;
            gridContainer.Opacity = 0.3;
            gridContainer.MouseUp += (s, e) =>
            {
                this.Close();
            };

            // The content is detached from the window as its logical child first, because WPF
            // refuses to add an element that still has a logical parent to the new grid.
            this.RemoveLogicalChild(frameElement);
            Grid content = new Grid();
            content.Children.Add(gridContainer);
            content.Children.Add(frameElement);
            this.Content = content;
            return base.ShowDialog();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The fetch runs synchronously on the UI thread before binding, so the window is
            // unresponsive until the service call returns.
            this.GetDeliveryMode();
            DeliveryModeLB.ItemsSource = deliveryModes;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Expects the clicked button's Tag to carry the DeliveryMode2 for its row.
            DeliveryMode2 selectedDeliveryMode = (sender as Button).Tag as DeliveryMode2;
            // The choice is handed back through the view model's DeliveryType rather than through
            // the dialog result. The numeric id becomes the string dispatchid, and firstprice
            // becomes dispatchPrice.
            CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.ConfirmDrugOrderVM>().DeliveryType = new DeliveryMode { dispatchid = selectedDeliveryMode.id.ToString(), dispatchname = selectedDeliveryMode.dispatchname, dispatchPrice = selectedDeliveryMode.firstprice };
            deliveryModes = null;
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            this.DialogResult = true;
        }

        #region 获取配送方式信息
        /// <summary>
        /// 获取配送方式信息
        /// </summary>
        public void GetDeliveryMode()
        {
            // Sends an empty request to the sel_clerk operation of DTPService. The response is
            // passed by ref, so the service can replace the pre-created object. Any exception is
            // logged and swallowed, leaving deliveryModes unchanged.
            ITradeInterface access = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            sel_clerkReq getDrugstoreReq = new sel_clerkReq();
            sel_clerkRsp getDrugstoreRsp = new sel_clerkRsp();
            try
            {
                access.ExcTrade<sel_clerkReq, sel_clerkRsp>("DTPService", "sel_clerk", getDrugstoreReq, ref getDrugstoreRsp);
                if (getDrugstoreRsp != null && getDrugstoreRsp.code == "200")
                {
                    deliveryModes = getDrugstoreRsp.data;
                }
            }
            catch (System.Exception ex)
            {
                PelveNo.Instance.WriteLog("DTP,获取药品详情失败", ex, PelveNoTypeEnum.Web);
            }
        }
        #endregion
    }
}
