/*
 * Shows a modal overlay with a medical insurance QR code, waits for scan and payment callbacks,
 * and closes with a dialog result once identity data arrives or the countdown runs out.
 * Window_Loaded gives the qrCode control the request object from GetParam, which carries a new
 * session id also stored in QrCodeDmn, and starts a one-second DispatcherTimer.
 * qrCode_ScanQrcodeCallBack then moves the status field to 0 on a scan, 3 on a direct result or 4
 * to start polling. In state 4 a thread-pool Timer calls CallingInterface every five seconds. Both
 * the callback path and the polling path pass their results to OnGetType, which switches to the UI
 * thread and either fills UserInfoDmn and sets DialogResult to true, or hands the key to
 * OnPayFailed.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.User;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade;
using LORVETRO.Trade.WeChatSer.Entries;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views.Home.Control;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Windows;
using LORVETRO.Trade.MedicalInsurance.Entries;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media;
using LORVETRO.APP.IocFactory;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// MedicalInsuranceScanQrcode.xaml 的交互逻辑
    /// </summary>
    public partial class MedicalInsuranceScanQrcode : Window
    {
        #region 事件
        /// <summary>
        /// 当点击取消按钮时触发
        /// </summary>
        public Action CancleBtnClickCallBack;
        #endregion

        #region 成员变量
        //使用线程来调用查询医保状态接口
        private Timer callingInterfaceTimer;
        /// <summary>
        /// Confirmation dialog from the most recent close request. It is kept so that a repeated
        /// click closes it first and Window_Unloaded can close it.
        /// </summary>
        private ConfirmCancelConsult confirmCancelConsult;
        /// <summary>
        /// Set only by the two-argument constructor and sent unchanged in the QR request built by
        /// GetParam; with the parameterless constructor both stay null.
        /// </summary>
        private string ysbm, ksbm;
        /// <summary>
        /// Static, so OnPayFailed serialises across every instance of this window, not just this
        /// one.
        /// </summary>
        private static object SyncRoot = new Object();
        private string Url;
        /// <summary>
        /// 倒计时计数
        /// </summary>
        private int CountDownNumber;
        /// <summary>
        /// 倒计时，用于控制自动关闭窗口。
        /// </summary>
        private System.Windows.Threading.DispatcherTimer countDownTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// flag是否处于等待中，处于等待中，这个时候，如果鼠标移动了，会重新进行倒计时
        /// </summary>
        private bool IsWaitPay = false;
        /// <summary>
        /// 二维码还是等待专用参数
        /// -1 初始化
        /// 0 扫码后等待支付
        /// 1 查询到医保支付成功并且获取身份信息失败 2 查询到支付成功但是获取身份信息超时 3 身份信息获取成功 4 查询到支付成功正在等待获取身份信息 5 扫码超时等待5秒
        /// </summary>
        private int status = -1;
        /// <summary>
        /// 扫码等待秒数
        /// </summary>
        private int scanWaitSeconds = 120;
        /// <summary>
        /// 支付等待秒数
        /// </summary>
        private int payWaitSeconds = 600;
        //医保类型
        private const int type = 12;
        //来源
        private const int source = 13;
        #endregion

        #region 构造方法

        /// <summary>
        /// 山东医保添加调用 get_medical_insurance_card 接口参数
        /// </summary>
        /// <param name="_ysbm"></param>
        /// <param name="_ksbm"></param>
        public MedicalInsuranceScanQrcode(string _ysbm, string _ksbm)
        {
            // Stored before init and InitializeComponent so they are in place when Window_Loaded
            // calls GetParam.
            this.ysbm = _ysbm;
            this.ksbm = _ksbm;
            this.InitializeComponent();
            init();
        }
        /// <summary>
        /// Leaves ysbm and ksbm null, so the QR request carries null for both.
        /// </summary>
        public MedicalInsuranceScanQrcode()
        {
            this.InitializeComponent();
            init();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void init()
        {
            // Resets the scan state; the window starts in status -1, where the close button closes
            // without asking.
            IsWaitPay = false;
            status = -1;
            // The scan phase counts down from scanWaitSeconds (120). payWaitSeconds only takes
            // over after a type 0 scan callback or a mouse-move reset.
            CountDownNumber = scanWaitSeconds;
            // Replaces the 600-second default with the configured value when one is valid.
            payWaitSeconds = GetTimeOutNumber();
            countDownTimer.Interval = new TimeSpan(0, 0, 1);
            // Each call subscribes the handler again, so calling init a second time would run
            // countDownTimer_Tick twice per second.
            countDownTimer.Tick += countDownTimer_Tick;
        }
        #endregion

        #region 外部调用方法

        /// <summary>
        /// 显示助步器
        /// </summary>
        public new bool? ShowDialog()
        {
            (Content as FrameworkElement).Width = Width;
            (Content as FrameworkElement).Height = Height;

            // Falls back to the application's main window so the overlay has a window to size
            // against and cover.
            if (Owner == null)
            {
                Owner = Application.Current.MainWindow;
            }

            // The overlay takes the owner's maximized state or its current size, so the dimming
            // layer covers the owner completely.
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                this.Height = Owner.ActualHeight;
                this.Width = Owner.ActualWidth;
            }

            // Semi-transparent black layer that dims the owner behind the dialog content.
            Border grayBorder = new Border()
            {
                Width = Owner.ActualWidth,
                Height = Owner.ActualHeight,
                Background = Brushes.Black,
                Opacity = 0.3
            };

            // The XAML content is detached from the window's logical tree before it is
            // re-parented, because an element can have only one logical parent.
            FrameworkElement parent = (this.Content as FrameworkElement);
            this.RemoveLogicalChild(parent);
            Grid newLayout = new Grid();
            newLayout.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            // Fixed 120-pixel right column. The original content sits in column 0 and fills the
            // remaining width, while the gray border spans both columns.
            newLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(120, GridUnitType.Pixel) });
            newLayout.Children.Add(grayBorder);
            Grid.SetColumnSpan(grayBorder, 2);
            newLayout.Children.Add(parent);
            this.Content = newLayout;
            this.Visibility = Visibility.Visible;

            // Blocks until DialogResult is set or Close is called; CloseWindow, the countdown and
            // OnGetType all end it that way.
            return base.ShowDialog();
        }

        /// <summary>
        /// 显示倒计时
        /// </summary>
        /// <param name="countDownNumberText">倒计时文本</param>
        public void CountDown(string countDownNumberText)
        {
            countDownText.Text = countDownNumberText;
        }
        #endregion

        #region 事件
        /// <summary>
        /// Every load resets to the initial state and requests a fresh QR code.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CountDown("");
            status = -1;
            CountDownPrompptText.Visibility = Visibility.Visible;
            identityPromptText.Visibility = Visibility.Collapsed;
            // GetParam creates a new session id on each call, so callbacks carrying an older
            // session id are rejected by qrCode_ScanQrcodeCallBack.
            qrCode.GetUrlParam = GetParam();
            qrCode.IsShow = true;
            countDownTimer.Start();
        }

        /// <summary>
        /// Stops the polling timer and the countdown, hides the QR control and closes any open
        /// confirmation dialog, so no tick fires after the window is gone.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            callingInterfaceTimer?.Dispose();
            qrCode.IsShow = false;
            countDownTimer?.Stop();
            confirmCancelConsult?.Close();
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Before any scan (-1) and after a failure (5) the window closes without asking; in
            // every other status the user must confirm.
            if (status == -1 || status == 5)
            {
                CloseWindow(true);
                return;
            }

            // Any earlier confirmation dialog is closed first, so only one is shown at a time.
            if (confirmCancelConsult != null && confirmCancelConsult.IsActive)
            {
                confirmCancelConsult.Close();
            }
            confirmCancelConsult = new ConfirmCancelConsult();
            confirmCancelConsult.Owner = this;
            // The dialog reports the user's choice through CloseWindow's bool parameter.
            confirmCancelConsult.ConfirmCallBack += CloseWindow;
            confirmCancelConsult.Show();
        }

        /// <summary>
        /// 确认关闭时需要触发的事件
        /// bool参数为true关闭，false不关闭。
        /// </summary>
        /// <param name="result"></param>
        private void CloseWindow(bool result)
        {
            // A false result leaves the window and its timers running.
            if (result)
            {
                try
                {
                    // The cancel callback runs before Close, while the window is still open.
                    if (CancleBtnClickCallBack != null)
                    {
                        CancleBtnClickCallBack();
                    }
                    Close();
                }
                catch (Exception ex)
                {
                    // If the callback or Close throws, the error is logged and the window may stay
                    // open.
                    PelveNo.Instance.WriteLog("FT.UI.View.Views.MedicalInsurance ScanQrcodeWait Button_Click", ex);
                }
            }
        }

        /// <summary>
        /// 倒计时功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void countDownTimer_Tick(object sender, EventArgs e)
        {
            // After a scan, any mouse movement restarts the pay wait from its full length, so an
            // active user is not timed out.
            if (IsWaitPay)//处于等待中，检查是否鼠标移动了，如果鼠标移动了，就自动重新进行计时，直到完整计数
            {
                if (MouseMoveHandler.HaveMoved())
                    CountDownNumber = payWaitSeconds;
            }
            // The displayed value is the count before this tick's decrement.
            CountDown(CountDownNumber.ToString() + "秒");
            // Counts 4 to 1 hide the QR area. Starting from 120, the tick showing "4秒" hides it,
            // and the tick showing "0秒" stops the timer and closes the window.
            if (CountDownNumber < 5 && CountDownNumber > 0)
            {
                scanArea.Visibility = Visibility.Hidden;
            }
            else if (CountDownNumber <= 0)
            {
                //倒计时为0的时候，执行退出操作
                countDownTimer.Stop();
                // Setting DialogResult on a window shown with ShowDialog closes it with false,
                // which then runs Window_Unloaded.
                this.DialogResult = false;
            }
            // Runs even on the stopping tick, so the count goes to -1.
            CountDownNumber--;
        }
        /// <summary>
        /// 调用接口查询医保状态
        /// </summary>
        /// <param name="sender"></param>
        private void callingInterfaceTimer_Tick(object sender)
        {
            // Runs on a thread-pool thread every five seconds. It only queries while status is 4;
            // once a result sets status to 3 or a failure sets it to 5, the remaining ticks do
            // nothing.
            if (status == 4)
            {
                QueryOrderData outResult = null;
                ReturnCode code = CallingInterface(ref outResult);
                // CallingInterface returns null on error, and OnGetType ignores an empty key, so a
                // failed query just waits for the next tick.
                OnGetType(code?.key, code?.content, outResult?.identity, outResult?.phone, outResult?.name);
            }
        }
        /// <summary>
        /// 服务器调用并返回
        /// </summary>
        /// <param name="queryOrderData">连接平台接入接口的查询接口的返回</param>
        /// <returns></returns>
        public ReturnCode CallingInterface(ref QueryOrderData queryOrderData)
        {
            //调用服务器接口，查询医保支付情况
            ITradeInterface tradeInterface = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            // Uses the ybId and flowId stored by the type 4 callback and the session id created in
            // GetParam.
            QueryOrderParam req = new QueryOrderParam();
            req.ybId = MedicalInsuranceBusinessDmn.Instance.ybId;
            req.flowId = MedicalInsuranceBusinessDmn.Instance.flowId;
            req.sessionId = QrCodeDmn.Instance.SessionId;
            ReturnRsp<QueryOrderData> rsp = new ReturnRsp<QueryOrderData>();
            try
            {
                // ExcTrade fills rsp through the ref parameter.
                tradeInterface.ExcTrade("MedicalInsuranceService", "QueryOrder", req, ref rsp);
                if (rsp != null)
                {
                    // Responses keyed O00030001, which OnGetType also ignores, are not logged, so
                    // repeated polls with that key write nothing.
                    if (!"O00030001".Equals(rsp.returnCode?.key))
                    {
                        PelveNo.Instance.WriteLog($"山东医保，获取支付状态 req: {JsonConvert.SerializeObject(req)}");
                        PelveNo.Instance.WriteLog($"山东医保，获取支付状态 rsp: {JsonConvert.SerializeObject(rsp)}");
                    }

                    // The data is handed back whatever the return key, and OnGetType decides from
                    // the key.
                    queryOrderData = rsp.data;
                    return rsp.returnCode;
                }
                else
                    PelveNo.Instance.WriteLog("MedicalInsuranceWaitStep CallingInterface rsp==null");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("MedicalInsuranceWaitStep CallingInterface ", ex);
            }

            // Reached when the response is null or the trade call throws.
            return null;
        }
        #endregion

        #region 非事件方法
        /// <summary>
        /// 获取倒计时时间
        /// </summary>
        /// <returns></returns>
        private int GetTimeOutNumber()
        {
            // Default used when the setting is missing, unparsable or negative.
            int number = 600;
            try
            {
                // Example: a value of "300" gives 300 and "abc" gives 600.
                string timesetp = ConfigSetting.GetValue("\\Config\\Data\\Config.xml", "MedicalInsuranceQrCodeWaitTime");
                if (!string.IsNullOrEmpty(timesetp))
                {
                    int value = 0;
                    if (int.TryParse(timesetp, out value))
                    {
                        // Zero is accepted. In that case every reset sets CountDownNumber to 0,
                        // and the next tick closes the window.
                        if (value >= 0)
                        {
                            number = value;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                PelveNo.Instance.WriteLog("MainWindow GetTimeInterval", ex);
            }
            return number;
        }

        /// <summary>
        /// 获取医保二维码参数
        /// </summary>
        /// <returns></returns>
        private object GetParam()
        {
            // Built fresh on each call, with type 12 and source 13 as strings.
            GetMedicalInsuranceParam param = new GetMedicalInsuranceParam();
            param.type = type.ToString();
            param.source = source.ToString();
            param.storeId = RequestCachData.Instance.storeID;
            param.chainId = RequestCachData.Instance.chainId;

            // An empty string is sent unless the cached MAC passes the format check.
            string mac = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) ? RequestCachData.Instance.MacId : "";
            param.mac = mac;
            param.appId = "YOUR_APP_ID";
            param.ysbm = ysbm;
            param.ksbm = ksbm;
            // The chained assignment stores the new session id in QrCodeDmn as well as in the
            // request, so later callbacks and polls compare against this exact value.
            param.sessionId = QrCodeDmn.Instance.SessionId = QrCodeDmn.Instance.CreateSessionId();

            return param;
        }

        /// <summary>
        /// 调用医保中间件接口，生成二维码Url
        /// </summary>
        /// <param name="appid">应用标识</param>
        /// <param name="ysbm"></param>
        /// <param name="ksbm"></param>
        /// <param name="rsp">接口返回</param>
        /// <returns>成功返回True，失败返回False</returns>
        private bool ExecWCOTrade(string appid, string ysbm, string ksbm, ref Result<WCOAResult> rsp)
        {
            bool result = false;
            ITradeInterface tradeInterface = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            GetMedicalInsuranceParam req = new GetMedicalInsuranceParam();
            req.type = type.ToString();
            req.source = source.ToString();
            req.storeId = RequestCachData.Instance.storeID;
            req.chainId = RequestCachData.Instance.chainId;

            string mac = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) ? RequestCachData.Instance.MacId : "";
            req.mac = mac;
            req.appId = appid;
            req.ysbm = ysbm;
            req.ksbm = ksbm;
            req.sessionId = QrCodeDmn.Instance.SessionId = QrCodeDmn.Instance.CreateSessionId();
            if (rsp == null)
                rsp = new Result<WCOAResult>();

            try
            {
                tradeInterface.ExcTrade("WeChatOfficialService", "ctrateQRCode2", req, ref rsp);
                if (rsp != null && rsp.resultCode == "0" && !string.IsNullOrEmpty(rsp?.result?.Url))
                {
                    result = true;
                }
                else
                    PelveNo.Instance.WriteLog($"MedicalInsuranceScanQrcode 获取二维码Url失败 resultCode={rsp?.resultCode} url={rsp?.msg}");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("MedicalInsuranceScanQrcode 获取二维码Url失败", ex);
            }
            return result;
        }
        #endregion

        #region 线程
        /// <summary>
        /// 二维码扫描，委托事件
        /// </summary>
        private void qrCode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                // Arguments of another type make this cast return null, and the resulting
                // exception is caught and logged below.
                string strData = (e as ScanQrcodeCallBackRoutedEventArgs).StrData;
                MedicalInsuranceCallBackData data = null;

                data = JsonDeal.JsonToObject<MedicalInsuranceCallBackData>(strData);
                // After a failure (status 5), every later callback is ignored.
                if (status == 5)
                    return;
                // A callback is only handled when it names a user and belongs to the session
                // created by the last GetParam call.
                if (data != null && !string.IsNullOrEmpty(data.openId) && !string.IsNullOrEmpty(data.sessionId) && data.sessionId == QrCodeDmn.Instance.SessionId)
                {
                    // Type 0 means the code was scanned. The view switches to the wait area and
                    // the countdown restarts at the pay wait length.
                    if (data.type == 0)
                    {
                        status = 0;
                        IsWaitPay = true;
                        UserInfoDmn.Instance.IsScaned = true;
                        UserInfoDmn.Instance.openId = data.openId;
                        this.scanArea.Visibility = Visibility.Hidden;
                        this.waitArea.Visibility = Visibility.Visible;
                        CountDownNumber = payWaitSeconds;
                    }
                    else if (data.type == 3)//支付成功，回去身份信息
                    {
                        // Accepted only from the same openId recorded by the type 0 callback.
                        if (!string.IsNullOrEmpty(UserInfoDmn.Instance.openId) && UserInfoDmn.Instance.openId.Equals(data.openId))
                        {
                            status = 3;
                            MedicalInsuranceBusinessDmn.Instance.flowId = data.flowId;
                            MedicalInsuranceBusinessDmn.Instance.ybId = data.ybId;
                            // For type 3 the payStatus field carries the key that OnGetType
                            // checks.
                            OnGetType(data.payStatus, data.message, data.identity, data.phone, data.name);
                        }
                        else
                            PelveNo.Instance.WriteLog("MedicalInsuranceScanQrcode qrCode_ScanQrcodeCallBack type==3 UserInfoDmn.Instance.openId=" + UserInfoDmn.Instance.openId + ", openId=" + data.openId);
                    }
                    else if (data.type == 4)
                    {
                        // Type 4 also requires ybId and flowId, because CallingInterface sends
                        // both in every poll.
                        if (!string.IsNullOrEmpty(UserInfoDmn.Instance.openId) && UserInfoDmn.Instance.openId.Equals(data.openId) && !string.IsNullOrEmpty(data.ybId) && !string.IsNullOrEmpty(data.flowId))
                        {
                            status = 4;
                            MedicalInsuranceBusinessDmn.Instance.flowId = data.flowId;
                            MedicalInsuranceBusinessDmn.Instance.ybId = data.ybId;
                            // Disposing the previous timer keeps repeated type 4 callbacks from
                            // stacking several pollers.
                            callingInterfaceTimer?.Dispose();
                            // A due time of 0 runs the first query immediately, then one every
                            // 5000 ms.
                            callingInterfaceTimer = new Timer(new TimerCallback(callingInterfaceTimer_Tick), null, 0, 5000);
                        }
                        else
                            PelveNo.Instance.WriteLog("MedicalInsuranceScanQrcode qrCode_ScanQrcodeCallBack  type==4  UserInfoDmn.Instance.openId=" + UserInfoDmn.Instance.openId + ", openId=" + data.openId + ",ybId=" + data.ybId + ",flowId=" + data.flowId);
                    }
                    else if (data.type == 5)//支付成功，回去身份信息
                    {
                        // Type 5 is handled like type 3, except that the key comes from data.key.
                        if (!string.IsNullOrEmpty(UserInfoDmn.Instance.openId) && UserInfoDmn.Instance.openId.Equals(data.openId))
                        {
                            status = 3;
                            MedicalInsuranceBusinessDmn.Instance.flowId = data.flowId;
                            MedicalInsuranceBusinessDmn.Instance.ybId = data.ybId;
                            OnGetType(data.key, data.message, data.identity, data.phone, data.name);
                        }
                        else
                            PelveNo.Instance.WriteLog("MedicalInsuranceScanQrcode qrCode_ScanQrcodeCallBack type==3 UserInfoDmn.Instance.openId=" + UserInfoDmn.Instance.openId + ", openId=" + data.openId);
                    }
                    else
                        PelveNo.Instance.WriteLog($"MedicalInsuranceScanQrcode qrCode_ScanQrcodeCallBack type={data.type}");
                }
                else
                    PelveNo.Instance.WriteLog("MedicalInsuranceScanQrcode qrCode_ScanQrcodeCallBack 获取微信用户信息失败");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("MedicalInsuranceScanQrcode qrCode_ScanQrcodeCallBack", ex);
            }
        }

        /// <summary>
        /// 根据医保获取的标记，进入响应的业务
        /// </summary>
        /// <param name="payStatus"></param>
        /// <param name="prompt"></param>
        /// <param name="identity"></param>
        /// <param name="phone"></param>
        /// <param name="name"></param>
        private void OnGetType(string payStatus, string prompt, string identity, string phone, string name)
        {
            // BeginInvoke is needed because polling calls arrive on a thread-pool thread, and
            // DialogResult and the user data must be set on the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // An empty key, for example from a failed poll, changes nothing.
                if (!string.IsNullOrEmpty(payStatus))
                {
                    if ("O00030002".Equals(payStatus))
                    {
                        // Identity, phone and name are stored before DialogResult closes the
                        // dialog, so the caller can read them once ShowDialog returns true.
                        UserInfoDmn.Instance.IDCardNo = identity;
                        UserInfoDmn.Instance.MobilePhoneNo = phone;
                        UserInfoDmn.Instance.custName = name;
                        DialogResult = true;
                    }
                    else if (!"O00030001".Equals(payStatus))
                        OnPayFailed(payStatus);
                }
            }));
        }

        private void OnPayFailed(string key)
        {
            // The lock is on the static SyncRoot, so failure handling is serialised across all
            // instances.
            lock (SyncRoot)
            {
                // A failure key only has an effect after a type 0 scan has set IsWaitPay; before
                // that it is ignored.
                if (IsWaitPay)
                {
                    //显示支付失败的文本
                    PromptWindow4.Instance2.SetPromptText($"系统繁忙，请退出扫码重试!（错误码：" + key + ")");
                    // Stops polling, and status 5 makes the close button skip confirmation and
                    // makes later scan callbacks return early.
                    callingInterfaceTimer?.Dispose();
                    status = 5;// 支付失败
                }
            }
        }

        #endregion

    }
}
