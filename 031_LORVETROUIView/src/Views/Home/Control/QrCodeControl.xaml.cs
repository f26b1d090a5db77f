/*
 * Displays a QR code fetched for the bound Key, then listens on a web socket for the scan
 * callbacks that follow. Setting IsShow true, or pressing retry, starts GetQrcodeAndConnectWS: the
 * code is fetched off the UI thread and put on screen by ShowQrcode, and only on success does
 * ConnectWs open the socket through HttpWebRevImp. Setting IsShow false closes the socket and
 * collapses the control. PraseWsClientMessage parses each message into the UserInfoDmn singleton
 * and raises ScanQrcodeCallBack. Panel changes raise ErrCallBack.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using DradaRio.User;
using LORVETRO.Trade.ReciveSerImp;
using System;
using System.Windows;
using System.Windows.Controls;

using ss = WebSocketSharp;

using WebSocketSharp;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace LORVETRO.UI.View.Views.Home.Control
{
    /// <summary>
    /// QrCodeControl.xaml 的交互逻辑
    /// </summary>
    public partial class QrCodeControl : UserControl
    {

		/// <summary>
		/// Static lock shared by all instances, so callback messages from any control are parsed
		/// one at a time.
		/// </summary>
		private static object SyncRoot = new object();
		public QrCodeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 扫码类型
        /// </summary>
        public static JalriNix.EntryType Entry
        {
            // Reads and writes the ConsultBusinessDmn singleton, so the value is shared by every
            // instance instead of being held per control.
            get {
                return ConsultBusinessDmn.Instance.BusinessType;
            }
            set {
                ConsultBusinessDmn.Instance.BusinessType = value;
            }
        }
        /// <summary>
        /// 调用二维码和身份证信息反馈()扫码的对象
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(QrcodeKey), typeof(QrCodeControl), new PropertyMetadata(QrcodeKey.Default, OnKeyChanged));
        /// <summary>
        /// While Key is QrcodeKey.Default, starting a fetch does nothing and the control keeps its
        /// current content.
        /// </summary>
        public QrcodeKey Key
        {
            get
            {
                return (QrcodeKey)GetValue(KeyProperty);
            }
            set
            {
                SetValue(KeyProperty, value);
            }
        }

        private static void OnKeyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            QrCodeControl qrCodeControl = sender as QrCodeControl;
            //初始化，改变Type时，改变扫码的事件类型和扫码对象
            if (qrCodeControl != null && qrCodeControl.IsShow)
            {
                // A Key change fetches a new code only while the control is shown. A hidden
                // control just logs here and fetches once IsShow turns true.
                qrCodeControl.GetQrcodeAndConnectWS();
            }
            else
            {
                PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，OnTypeOrSourceChange qrCodeControl == null"), PelveNoTypeEnum.Medical);
            }

        }

        /// <summary>
        /// 获取二维码url参数
        /// </summary>
        public static readonly DependencyProperty GetUrlParamProperty =
            DependencyProperty.Register("GetUrlParam", typeof(object), typeof(QrCodeControl), new PropertyMetadata(null));
        /// <summary>
        /// Passed unchanged, together with Key, to QrCodeDmn.GetQrcodeData. Changing it alone does
        /// not start a new fetch.
        /// </summary>
        public object GetUrlParam
        {
            get
            {
                return GetValue(GetUrlParamProperty);
            }
            set
            {
                SetValue(GetUrlParamProperty, value);
            }
        }

        /// <summary>
        /// 二维码信息
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(QrcodeData), typeof(QrCodeControl), new PropertyMetadata(null));
        /// <summary>
        /// Holds the last fetch result. IsGetQrcodeSuccess treats it as a success only when it is
        /// non-null with Code 0.
        /// </summary>
        public QrcodeData Data
        {
            get
            {
                return (QrcodeData)GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// 控制是否在窗口显示
        /// </summary>
        public static readonly DependencyProperty IsShowProperty =
            DependencyProperty.Register("IsShow", typeof(bool), typeof(QrCodeControl), new PropertyMetadata(false, OnShow));
        /// <summary>
        /// Its change callback drives the control: true shows it and fetches, false closes the
        /// socket and collapses it.
        /// </summary>
        public bool IsShow
        {
            get
            {
                return (bool)GetValue(IsShowProperty);
            }
            set
            {
                SetValue(IsShowProperty, value);
            }
        }

        private static void OnShow(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            QrCodeControl qrCodeControl = sender as QrCodeControl;
            if (qrCodeControl != null)
            {
                qrCodeControl.ShowOrHide();
            }
            else
            {
                PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，OnShow qrCodeControl == null"), PelveNoTypeEnum.Medical);
            }
        }

        /// <summary>
        /// 是否显示重新获取二维码按钮
        /// </summary>
        public static readonly DependencyProperty IsShowReGetBtnProperty =
            DependencyProperty.Register("IsShowReGetBtn", typeof(bool), typeof(QrCodeControl), new PropertyMetadata(true));
        /// <summary>
        /// Read only when a failure panel is shown, so a change takes effect at the next failure.
        /// </summary>
        public bool IsShowReGetBtn
        {
            get
            {
                return (bool)GetValue(IsShowReGetBtnProperty);
            }
            set
            {
                SetValue(IsShowReGetBtnProperty, value);
            }
        }
        #region 路由事件 微信扫描回调

        /// <summary>
        /// 微信扫描回调
        /// </summary>
        public static readonly RoutedEvent ScanQrcodeCallBackRoutedEvent = EventManager.RegisterRoutedEvent(
            "ScanQrcodeCallBack", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(QrCodeControl));

        public event RoutedEventHandler ScanQrcodeCallBack
        {
            add { AddHandler(ScanQrcodeCallBackRoutedEvent, value); }
            remove { RemoveHandler(ScanQrcodeCallBackRoutedEvent, value); }
        }

        /// <summary>
        /// Raises the bubbling ScanQrcodeCallBack with the parsed data, the raw bytes and their
        /// UTF-8 text. The data may be null, or carry code -1, when parsing or validation failed.
        /// </summary>
        private void SendData(byte[] rawData, string strData, WeChatCallBackData<object> data)
        {
            PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，SendData , code={0}", data?.code), PelveNoTypeEnum.Medical);

            ScanQrcodeCallBackRoutedEventArgs arg = new ScanQrcodeCallBackRoutedEventArgs(ScanQrcodeCallBackRoutedEvent,this);
            arg.data = data;
            arg.RawData = rawData;
            arg.StrData = strData;
            RaiseEvent(arg);
        }

        /// <summary>
        /// 回调超时
        /// </summary>
        public static readonly RoutedEvent TimeOutRoutedEvent = EventManager.RegisterRoutedEvent(
            "TimeOut", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(QrCodeControl));

        public event RoutedEventHandler TimeOut
        {
            add { AddHandler(TimeOutRoutedEvent, value); }
            remove { RemoveHandler(TimeOutRoutedEvent, value); }
        }

        /// <summary>
        /// 二维码获取失败或者服务器连接失败
        /// </summary>
        public static readonly RoutedEvent ErrCallBackRoutedEvent = EventManager.RegisterRoutedEvent(
            "ErrCallBack", RoutingStrategy.Bubble, typeof(EventHandler<RoutedEventArgs>), typeof(QrCodeControl));

        public event RoutedEventHandler ErrCallBack
        {
            add { AddHandler(ErrCallBackRoutedEvent, value); }
            remove { RemoveHandler(ErrCallBackRoutedEvent, value); }
        }
        #endregion

        #region 根据传入的Show参数进行显示
        private void ShowOrHide()
        {
            if (IsShow)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        private void Show()
        {
            // Visibility is set and the fetch started from the dispatcher, so Show may be called
            // from any thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Visibility = Visibility.Visible;
                GetQrcodeAndConnectWS();
            }));

        }
        #endregion


        #region 显示获取二维码状态
        /// <summary>
        /// 连接服务器失败
        /// </summary>
        private void SetConnSerfailVisible()
        {
            SetAllCollapsed();
            this.connSerfail.Visibility = Visibility.Visible;
            SetReGetBtnVisibility();
            // ErrCallBack carries "1" for a failed server connection, "2" for a failed QR fetch
            // and "0" once the code is shown.
            ErrCallBackRoutedEventArgs errArg = new ErrCallBackRoutedEventArgs(ErrCallBackRoutedEvent,this);
            errArg.data = "1";
            this.RaiseEvent(errArg);
        }
        /// <summary>
        /// 初始显示
        /// </summary>
        private void SetdefaultTextVisible()
        {
            SetAllCollapsed();
            this.defaultText.Visibility = Visibility.Visible;

        }
        /// <summary>
        /// 二维码获取失败
        /// </summary>
        private void SetQrcodefailVisible()
        {
            SetAllCollapsed();
            this.qrcodefail.Visibility = Visibility.Visible;
            SetReGetBtnVisibility();
            this.errorPromptControl.Text = "获取二维码失败";
            // errorMsg is the Message of the last failed fetch. ShowQrcode sets it just before
            // calling this method, and it is appended after a colon.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                this.errorPromptControl.Text = this.errorPromptControl.Text + ":" + errorMsg;
            }
            ErrCallBackRoutedEventArgs errArg = new ErrCallBackRoutedEventArgs(ErrCallBackRoutedEvent,this);
            errArg.data = "2";
            this.RaiseEvent(errArg);
        }

        private void SetQrcodeVisible()
        {
            SetAllCollapsed();
            this.qrcode.Visibility = Visibility.Visible;
            ErrCallBackRoutedEventArgs errArg = new ErrCallBackRoutedEventArgs(ErrCallBackRoutedEvent,this);
            errArg.data = "0";
            this.RaiseEvent(errArg);
        }

        private void SetReGetBtnVisibility()
        {
            this.reGetBtn.Visibility = IsShowReGetBtn ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Each state setter starts here, so only one panel is visible at a time. The retry button
        /// is collapsed too and comes back only in the failure states.
        /// </summary>
        private void SetAllCollapsed()
        {
            this.connSerfail.Visibility = Visibility.Collapsed;
            this.qrcodefail.Visibility = Visibility.Collapsed;
            this.qrcode.Visibility = Visibility.Collapsed;
            this.reGetBtn.Visibility = Visibility.Collapsed;
            this.defaultText.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 二维码错误信息
        /// </summary>
        private string errorMsg;
        #endregion

        #region 请求二维码&&微信扫描回调
        private void GetQrcodeAndConnectWS()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Key != QrcodeKey.Default)
                {
                    // Key and GetUrlParam are dependency properties, readable only on the UI
                    // thread, so they are copied here before the background task uses them.
                    QrcodeKey tempKey = Key;
                    object tempParam = GetUrlParam;
                    //①显示默认内容（未加载）
                    SetdefaultTextVisible();
                    // The blocking fetch runs on a pool thread. Its result goes back through the
                    // dispatcher because Data and the panels belong to the UI thread.
                    Task.Factory.StartNew(() =>
                    {
                        //②获取二维码数据
                        QrcodeData tempData = QrCodeDmn.Instance.GetQrcodeData(tempKey, tempParam);
                        //③将二维码数据放入UI
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Data = tempData;
                            //④显示二维码
                            ShowQrcode();
                            //⑤连接微信回调
                            if (IsGetQrcodeSuccess())
                            {
                                // The socket is opened only after a successful fetch, and it is
                                // passed the IsHaveMac flag from the fetched data.
                                ConnectWs(Data.IsHaveMac);
                            }
                        }));

                    });
                }
            }));
        }

        /// <summary>
        /// 显示二维码
        /// </summary>
        private void ShowQrcode()
        {
            // Goes through the dispatcher itself, so the socket's error handler can call it from a
            // background thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetAllCollapsed();
                if (IsGetQrcodeSuccess())
                {
                    this.qrcode.Source = Data.Image;
                    //显示二维码
                    SetQrcodeVisible();
                }
                else
                {
                    errorMsg = Data?.Message;
                    //显示获取二维码失败
                    SetQrcodefailVisible();
                }

            }));

        }

        /// <summary>
        /// 请求二维码的结果
        /// </summary>
        /// <returns></returns>
        private bool IsGetQrcodeSuccess()
        {
            if (Data != null && Data.Code == 0)
            {
                return true;
            }
            return false;
        }


        #endregion

        #region 连接ws

        /// <summary>
        /// Runs on a pool thread and closes the current HttpWebRevImp connection before asking it
        /// to connect again.
        /// </summary>
        private void ConnectWs(bool IsHaveMac)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    CloseWs();
                    HttpWebRevImp.Instance.ConnectWs((s, ea) =>
                    {
                        PraseWsClientMessage(ea);
                    }, (p) =>
                    {
                        PelveNo.Instance.WriteLog("ConnectWs eventErrHandler info:"+ p, PelveNoTypeEnum.Medical);
                        #region  eventErrHandler
                        // Error handler codes: "0" shows the current code again, "1" shows the
                        // connection failure and "11" shows the default text. Any other code is
                        // only logged.
                        if ("0" == p)
                        {
                            ShowQrcode();
                        }
                        else if ("1" == p)
                        {//连接服务器失败
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                SetConnSerfailVisible();
                            }));
                        }
                        else if ("11" == p)
                        {//显示初始化
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                SetdefaultTextVisible();
                            }));
                        }
                        #endregion
                    }, IsHaveMac);
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the control keeps whatever panel it is showing.
                    PelveNo.Instance.WriteLog(ex.Message, PelveNoTypeEnum.Medical);
                }
            });
        }

        private void Hide()
        {
            // The socket is closed synchronously on the calling thread, before the collapse is
            // queued on the dispatcher.
            CloseWs();
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Visibility = Visibility.Collapsed;
                }));
        }

        public void CloseWs()
        {
            // Acts on HttpWebRevImp.Instance, the same object that ConnectWs connects through.
            HttpWebRevImp.Instance.Close();
        }

        private void PraseWsClientMessage(ss.MessageEventArgs ea)
        {
            // Runs on the UI thread under the static lock, so messages are handled one at a time.
            // Every path that doesn't return early ends in SendData.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lock (SyncRoot)
                {
                    PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，收到回调信息,", PelveNoTypeEnum.Medical);
                    string strData = null;
                    WeChatCallBackData<object> data = null;
                    try
                    {
                        strData = System.Text.Encoding.UTF8.GetString(ea.RawData);
                        PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，回调信息:" + strData, PelveNoTypeEnum.Medical);
                        //解析出来的不为WeChatCallBackData，就需要处理异常
                        try
                        {
                            // A body that isn't this JSON shape leaves data null, and the
                            // pipe-separated fallback below handles it.
                            data = JsonDeal.JsonToObject<WeChatCallBackData<object>>(strData);
                        }
                        catch (Exception ex)
                        {
                            
                        }
                        
                        if (data != null)
                        {
                            data.rawData = strData;
                            int code = data.code;
                            if (code == 0)
                            {
                                int type = data.type;
                                if (type == 0)
                                {
                                    PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，IsScaned={0},openId={1}", UserInfoDmn.Instance.IsScaned, data?.openId), PelveNoTypeEnum.Medical);

                                    // Type 0 is the first scan. Only the first one after IsScaned
                                    // was cleared is accepted; a repeat returns here without
                                    // raising any event.
                                    if (UserInfoDmn.Instance.IsScaned)
                                    {
                                        return;
                                    }
                                    UserInfoDmn.Instance.IsScaned = true;
                                    if (!string.IsNullOrEmpty(data.openId))
                                    {
                                        UserInfoDmn.Instance.openId = data.openId;
                                    }
                                    else
                                    {
                                        // A first scan without an openId still sets IsScaned, but
                                        // it is passed on with code -1.
                                        data.code = -1;
                                    }
                                }
                                else if (type > 0)
                                {
                                    // Later messages, with type above 0, are applied only when
                                    // their openId matches the one stored from the first scan. Any
                                    // other sender returns without an event.
                                    if (UserInfoDmn.Instance.IsScaned && !string.IsNullOrEmpty(UserInfoDmn.Instance.openId) && UserInfoDmn.Instance.openId == data.openId)
                                    {

                                        UserInfoDmn.Instance.custName = data.name;
                                        UserInfoDmn.Instance.IDCardNo = data.cardNo;
                                        UserInfoDmn.Instance.cardPicUrl = data.cardUrl;
                                        UserInfoDmn.Instance.nickName = data.nickName;
                                        if (!string.IsNullOrEmpty(data.headimgurl))
                                        {
                                            try
                                            {
                                                // A bad avatar URL is ignored, and the other copied
                                                // fields are kept.
                                                UserInfoDmn.Instance.avatar = new BitmapImage(new Uri(data.headimgurl, UriKind.RelativeOrAbsolute));
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，isScan={0},old openId={1}, new openId={2}", UserInfoDmn.Instance.IsScaned,
                                             UserInfoDmn.Instance.openId, data.openId), PelveNoTypeEnum.Medical);
                                        return;
                                    }
                                }
                                else
                                {
                                    PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，回调信息 tempData.type={0}", type), PelveNoTypeEnum.Medical);
                                    // A negative type is passed on as a failure.
                                    data.code = -1;
                                }
                            }
                            else
                            {
                                // A non-zero code is logged, and the data is passed on unchanged.
                                PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，回调信息 tempData.code={0}", code), PelveNoTypeEnum.Medical);
                            }

                        }
                        else
                        {
                            PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，IsScaned={0}", UserInfoDmn.Instance.IsScaned), PelveNoTypeEnum.Medical);
                            // The fallback also claims the scan through IsScaned, so a repeat
                            // returns here without an event.
                            if (UserInfoDmn.Instance.IsScaned)
                            {
                                return;
                            }
                            UserInfoDmn.Instance.IsScaned = true;
                            data = new WeChatCallBackData<object>();
                            //如果微信扫码回调失败，尝试取微信url中的内容
                            data = new WeChatCallBackData<object>();
                            data.rawData = strData;
                            string[] strWxDataAttr = strData.Split('|');
                            // Needs at least seven fields. For example, "a|b|c|ID|URL|0|Nick" sets
                            // openId to ID, the nickname to Nick and the avatar from field 4, and
                            // gives code 0 because field 5 is 0. Any non-zero field 5 gives code
                            // -1.
                            if (strWxDataAttr.Length > 6)
                            {
                                // If field 5 isn't an integer, Convert throws and the outer catch
                                // logs it. The event still goes out with the partly filled data,
                                // and IsScaned stays true.
                                UserInfoDmn.Instance.DayMonthNum = Convert.ToInt32(strWxDataAttr[5]);
                                if(UserInfoDmn.Instance.DayMonthNum ==0)
                                {
                                    data.code = 0;
                                }
                                else
                                {
                                    data.code = -1;
                                }
                                data.openId = UserInfoDmn.Instance.openId = strWxDataAttr[3];
                                data.nickName = UserInfoDmn.Instance.nickName = strWxDataAttr[6];
                                data.headimgurl = strWxDataAttr[4];
                                if (strWxDataAttr[4] != "")
                                {
                                    UserInfoDmn.Instance.avatar = new BitmapImage(new Uri(strWxDataAttr[4], UriKind.RelativeOrAbsolute));
                                }
                            }
                            else
                            {
                                PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，回调信息解析失败", PelveNoTypeEnum.Medical);
                                // Too few fields clears IsScaned again, so a later message can
                                // still claim the scan.
                                UserInfoDmn.Instance.IsScaned = false;
                                data.code = -1;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.Home.Control.QrCodeControl，回调信息解析失败  ", ex, PelveNoTypeEnum.Medical);
                    }

                    // Raised even after a caught exception, in which case data or strData may be
                    // null.
                    this.SendData(ea.RawData, strData, data);
                }
                
            }));
        }
        #endregion

        /// <summary>
        /// Fetches again through Show without changing IsShow.
        /// </summary>
        private void ReGetBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Show();
        }
	}

	/// <summary>
	/// Payload of ScanQrcodeCallBack, filled by SendData.
	/// </summary>
	public class ScanQrcodeCallBackRoutedEventArgs : RoutedEventArgs
	{
		public ScanQrcodeCallBackRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
		{

		}

		/// <summary>
		/// 回调数据
		/// </summary>
		public WeChatCallBackData<object> data { get; set; }

		public byte[] RawData { get; set; }

		public string StrData { get; set; }
	}

	/// <summary>
	/// Payload of ErrCallBack; data is the state string "0", "1" or "2" set by the panel setters.
	/// </summary>
	public class ErrCallBackRoutedEventArgs : RoutedEventArgs
	{
		public ErrCallBackRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
		{

		}

		public object data { get; set; }
	}
}
