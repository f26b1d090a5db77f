/*
 * Shows a payment view for a booked consultation. The window closes itself after 60 seconds
 * without user activity, or when a payment notice arrives over a WebSocket. On load it opens the
 * socket and starts a one-second timer, and on unload it closes both. Socket messages are moved
 * onto the UI thread and matched against the order ID in the view model, which the caller must
 * fill before showing. MVVM Light messages can also close the window or overwrite the countdown
 * text, and those registrations are removed when the window closes.
 */
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Trade;
using JalriNix.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WebSocketSharp;

namespace JalriNix.FamousDoctor
{
    /// <summary>
    /// PayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PayWindow : Window
    {
        private WebSocket wsClient;
        /// <summary>
        /// Seconds left before the window closes itself; reset to 60 whenever activity is detected.
        /// </summary>
        int count = 60;

        DispatcherTimer countdownTimer = new DispatcherTimer();
        public PayWindow()
        {
            InitializeComponent();
            // Mouse and key presses bump the shared point's X, so the HaveMoved check on each tick
            // counts input given inside this window as activity.
            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler((s, e) =>
            {
                MouseMoveHandler.MousePoint.X++;
            });
            this.KeyDown += new KeyEventHandler((s, e) =>
            {
                MouseMoveHandler.MousePoint.X++;
            });
            countdownTimer.Interval = TimeSpan.FromSeconds(1); //刷新间隔时间为1s
            countdownTimer.Tick += new EventHandler((s, e) =>
            {
                if (MouseMoveHandler.HaveMoved())
                {
                    count = 60;
                }
                // Shows the value, then decrements it. The first tick displays 60, and the tick
                // that displays 1 leaves count at 0 and closes the window, about 60 seconds after
                // the last reset.
                countDownText.Text = count-- + "";
                if (count == 0)
                {
                    Close();
                }
            });
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "ClosePayWindow", CloseWindow);
            // Any sender can replace the displayed countdown text; the timer overwrites it again
            // on its next tick.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, "time", (s) =>
            {
                this.countDownText.Text = s;
            });
            // Unregistering on Closed stops the static messenger from holding this window and
            // delivering to it after close.
            this.Closed += (s, e) => GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }

        public new bool? ShowDialog()
        {

            FrameworkElement content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;
            // Uses an owner set by the caller, else the main window. The backdrop below also
            // closes the window when clicked.
            Owner = Owner ?? System.Windows.Application.Current.MainWindow;

            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border border = new Border();
            border.Width = Owner.ActualWidth;
            border.Height = Owner.ActualHeight;
            border.Background = Brushes.Black;
            border.Opacity = 0.3;
            border.MouseUp += new MouseButtonEventHandler((s, e) => this.Close());
            RemoveLogicalChild(content);
            Grid grid = new Grid();
            grid.Children.Add(border);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The socket connection and countdown start only once the window is loaded, and
            // Window_Unloaded undoes both.
            ConnectWs();
            countdownTimer.Start();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseWs();
            countdownTimer?.Stop();
        }

        /// <summary>
        /// 连接服务端
        /// </summary>
        private void ConnectWs(bool haveMac = false)
        {
            try
            {
                // 验证MAC地址获取是否正确，就把MAC获取是否正确作为判断，减少不必要的错误
                string macId = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) ? RequestCachData.Instance.MacId : null;
                // Window_Loaded calls this with no argument, so the URL carries only storeId. The
                // RecipeWsService base is joined directly to "ws", so it must supply its own
                // trailing separator.
                string wsdlUrl = null;
                if (haveMac)
                {
                    wsdlUrl = string.Format("{0}ws?storeId={1}&mac={2}", AppNetConfigSetting.GetValue("RecipeWsService"), AppConfigSetting.GetValue("storeId"), macId);
                }
                else
                {
                    wsdlUrl = string.Format("{0}ws?storeId={1}", AppNetConfigSetting.GetValue("RecipeWsService"), AppConfigSetting.GetValue("storeId"));
                }
                // Handlers are attached before Connect so they are in place once the socket starts
                // raising events.
                wsClient = new WebSocket(wsdlUrl);
                wsClient.OnError += (sender, e) =>
                {
                    App.OSSLog.Info("连接支付服务失败" + e.Message);
                };
                wsClient.OnMessage += (sender, e) =>
                {
                    // Message events arrive off the UI thread. BeginInvoke queues the handling on
                    // the dispatcher because it reads DataContext and opens windows.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (e == null || e.Data == null)
                        {
                            return;
                        }
                        PelveNo.Instance.WriteLog(e.Data, PelveNoTypeEnum.KeyBusiness);
                        // Fields are separated by '|' with the order ID second. For example,
                        // "x|1024" triggers success only when OrderInfo.ID is 1024, and messages
                        // without a '|' are ignored.
                        string[] arr = e.Data.Split('|');
                        if (arr.Length > 1)
                        {
                            ReserveConsultPayVM vm = DataContext as ReserveConsultPayVM;
                            if (arr[1] == vm.OrderInfo.ID.ToString())
                            {
                                // The success window is modal and owned by this one, so this
                                // window closes only after the success window is dismissed.
                                PaySuccessWindow w = new PaySuccessWindow();
                                w.Owner = this;
                                w.ShowDialog();
                                this.Close();
                            }
                        }
                    }));
                };
                wsClient.Connect();

            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.Message);
            }
        }

        /// <summary>
        /// 关闭服务端
        /// </summary>
        private void CloseWs()
        {
            // Null when ConnectWs threw before creating the client.
            wsClient?.Close();
        }

        private void CloseWindow(string s)
        {
            this.Close();
        }
    }
}
