/*
 * Shows a modal payment dialog for a reservation order over a dimmed copy of its owner window. It
 * closes with true once the backend reports the order paid, or with false when a countdown of
 * about two minutes runs out. Two dispatcher timers start on Loaded and stop on Unloaded. One
 * ticks every second to count down. The other polls every five seconds by running Ckeck
 * asynchronously through the func delegate's BeginInvoke, and theCallBack collects the answer.
 * Both paths set DialogResult on the UI thread, and the isFirst flag lets only the first one close
 * the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalriNix.BrameDex.ViewModel;
using WebSocketSharp;
using JalriNix.BrameDex.Common;
using Newtonsoft.Json;
using SyreTia.Utility;
using GalaSoft.MvvmLight.Views;

namespace JalriNix.BrameDex
{
    /// <summary>
    /// PayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PayWindow : Window
    {
        #region 定义私有变量

        /// <summary>
        /// Seconds left on the countdown. Each tick shows the current value and then decrements it,
        /// so starting from 120 the dialog closes after 120 ticks.
        /// </summary>
        private int count = 120;

        private System.Windows.Threading.DispatcherTimer countdownTimer = new System.Windows.Threading.DispatcherTimer();//倒计时
                                                                                                                         //是否第一次让对话窗口隐藏
        private bool isFirst = true;

        /// <summary>
        /// Polls payment every five seconds. It is stopped as soon as a poll reports the order
        /// paid.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer checkPayStatus = new System.Windows.Threading.DispatcherTimer();//检查是否支付

        private WebSocket wsClient;

        public BrameDexReserveConsultPayVM vm;
        /// <summary>
        /// 检查订单是否支付成功委托
        /// </summary>

        private Func<string, string, bool> func = new Func<string, string, bool>(Ckeck);

        /// <summary>
        /// 检查预约成功订单是否支付
        /// </summary>
        /// <param name="transSrc"></param>
        /// <param name="vDeviceNumber"></param>
        public static bool Ckeck(string transSrc, string vDeviceNumber)
        {
            // Returns true only when the web service confirms payment. An exception is logged and
            // treated as unpaid, so a failed poll simply waits for the next tick.
            try
            {
                if (BrameDexWebService.GetInstance().CheckPayStatus(transSrc, vDeviceNumber))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                App.OSSLog.Error("检查示例药房预约咨询订单支付状态失败" + ex.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// 接收委托内部执行完毕的处理结果
        /// </summary>
        public void theCallBack(IAsyncResult result)
        {
            // EndInvoke returns Ckeck's result. This callback runs on the thread that ran the
            // delegate rather than the UI thread, so window state is touched only inside
            // Dispatcher.Invoke.
            var isSuccess = func.EndInvoke(result);
            if (isSuccess)
            {
                checkPayStatus?.Stop();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // isFirst is shared with the countdown. Whichever path gets here first sets
                    // DialogResult, which closes the modal window, and the other path is then
                    // ignored.
                    if (isFirst)
                    {

                        this.DialogResult = true;
                        isFirst = false;
                    }
                }));
            }

        }

        /// <summary>
        /// 预约咨询的支付界面
        /// </summary>
        public PayWindow()
        {
            InitializeComponent();
            // The payment poll reads the order's TransSrc and VDeviceNumber from this vm.
            vm = this.DataContext as BrameDexReserveConsultPayVM;

            #region 鼠标移动处理

            // Any click or key press shifts the shared MouseMoveHandler point, which the countdown
            // tick checks through HaveMoved.
            this.MouseDown += (s, e) => { MouseMoveHandler.MousePoint.X += 1; };
            this.KeyDown += (s, e) => { MouseMoveHandler.MousePoint.X += 1; };
            #endregion


            #region 计时窗口处理逻辑

            countdownTimer.Interval = TimeSpan.FromSeconds(1);

            //计时窗口回调函数
            countdownTimer.Tick += (s, ex) =>
            {

                // When HaveMoved reports activity, the countdown restarts: the display shows 119
                // and counting continues from 118.
                if (MouseMoveHandler.HaveMoved()) count = 119;
                countDownText.Text = (this.count--).ToString();

                // The check follows the post-decrement, so the last number shown is 1, and the
                // tick that shows it closes the window.
                if (count == 0)
                {
                    //停止计时
                    countdownTimer?.Stop();

                    if (isFirst)//第一次到
                    {
                        this.DialogResult = false;
                        isFirst = false;
                    }

                }

            };
            #endregion

            #region 检测订单支付是否成功逻辑
            checkPayStatus.Interval = TimeSpan.FromSeconds(5);
            //计时窗口回调函数
            checkPayStatus.Tick += (s, ex) =>
            {
                try
                {
                    // The try block only covers starting the call, such as a null vm or OrderInfo.
                    // Errors inside the web call are handled within Ckeck.
                    var ar = func.BeginInvoke(this.vm.OrderInfo.TransSrc.ToString(), this.vm.OrderInfo.VDeviceNumber,
                        new AsyncCallback(theCallBack), "");
                }
                catch (Exception ex1)
                {
                    App.OSSLog.Error("示例药房预约咨询订单支付失败" + ex1.Message);
                }

            };


            #endregion
        }

        #endregion
        #region 公共方法
        /// <summary>
        /// 通过新的对话窗口展示弹出框
        /// </summary>
        /// <returns>用户输入是否确认支付还是放弃</returns>
        public new bool? ShowDialog()
        {
            // Hides Window.ShowDialog. It wraps the existing content in a Grid behind a
            // translucent black Border sized to the owner, so the dialog appears over a dimmed
            // owner.
            var pageContent = this.Content as FrameworkElement;
            pageContent.Width = this.Width;
            pageContent.Height = this.Height;

            // Falls back to the main window when no owner is set. The window then maximises along
            // with the owner, or copies the owner's actual size.
            this.Owner = this.Owner ?? Application.Current.MainWindow;
            if (this.Owner.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = this.Owner.ActualHeight;
                this.Width = this.Owner.ActualWidth;
            }
            var cacheGrid = new Border()
            {
                Width = this.Owner.ActualWidth,
                Height = this.Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3
            };
            // Clicking the dimmed backdrop closes the window without setting DialogResult, so
            // ShowDialog returns false.
            cacheGrid.MouseUp += (s, e) => this.Close();
            // The content has to be detached from the window before it can be added to the new
            // Grid, because a WPF element can have only one logical parent.
            this.RemoveLogicalChild(pageContent);
            var grid = new Grid();
            grid.Children.Add(cacheGrid);
            grid.Children.Add(pageContent);
            this.Content = grid;
            return base.ShowDialog();
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 支付弹窗加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {


            //计时器开始
            countdownTimer.Start();

            // Both timers start only once the window has loaded, and they stop again on Unloaded.
            checkPayStatus.Start();

        }
        /// <summary>
        /// 支付弹窗卸载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //计数器停止
            countdownTimer?.Stop();
            checkPayStatus?.Stop();
        }




        #endregion

    }
}
