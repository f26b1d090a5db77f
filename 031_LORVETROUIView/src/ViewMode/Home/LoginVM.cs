/*
 * Login page view model with two ways in: scanning a WeChat QR code, or entering a phone number
 * and an SMS code. Load fetches a QR URL from "WeChatOfficialService", renders it, and starts a
 * timer that refreshes it. It then opens a websocket through HttpWebRevImp to receive scan
 * notices. Both paths end in CheckEffectiveCase when they have an ftId, and they report an int
 * through Messenger under "verification" or "WeChatLogin". UnLoad stops the timer and closes the
 * socket.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.DataDefine;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.User;
using LORVETRO.Trade;
using LORVETRO.Trade.Compliance.Entries;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.ReciveSerImp;
using LORVETRO.Trade.WeChatSer.Entries;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using WebSocketSharp;

namespace LORVETRO.UI.View.ViewMode.Home
{
    public class LoginVM : ViewModelBase
    {
        private ImageSource qrCode;
        public ImageSource QrCode
        {
            get { return qrCode; }
            set
            {
                qrCode = value;
                RaisePropertyChanged(() => QrCode);
            }
        }

        /// <summary>
        /// The setter raises no change notification, unlike VerificationCode.
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set { phone = value; }
        }

        public string VerificationCode
        {
            get
            {
                return verificationCode;
            }
            set
            {
                verificationCode = value;
                RaisePropertyChanged(() => VerificationCode);
            }
        }

        /// <summary>
        /// Refreshes the QR code. The interval is set only in GetQrcode, so every later tick reuses
        /// that first interval.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Sent as the "source" parameter of every QR request, as the string "6".
        /// </summary>
        int _iCodeSource = 6;
        /// <summary>
        /// These prompt texts are the starting values. VerificationInformation only strips spaces,
        /// so unedited fields are sent as they are.
        /// </summary>
        string phone = "请输入手机号";
        string verificationCode = "请输入验证码";
        public LoginVM()
        {
            // The Tick handler is attached once here. The timer is started only by GetQrcode.
            dispatcherTimer.Tick += reGetQrcode;
        }

        private void GetQrcode()
        {
            var callResult = ExecWCOTrade(_iCodeSource);//调用获取二维码的接口
            // Without a usable URL, the method returns before rendering, and the timer is neither
            // configured nor started.
            if (callResult == null || callResult.result == null || callResult.result.Url == null || string.IsNullOrEmpty(callResult.result.Url.Trim()))
                return;

            using (var logoStream = Application.GetResourceStream(new Uri(@"/Home/Image/wechat.png", UriKind.Relative)).Stream)
            using (System.Drawing.Image logoImage = System.Drawing.Image.FromStream(logoStream))
            {
                QrCode = QrcodeHelper.CreateQrCode(callResult.result.Url, 140, 140);
            }
            var random = new Random();
            // sec lies between 8000 and 9999, so val lies between 0.8 and 0.9999. With
            // ExpireSeconds = 300 the refresh comes after 240 to about 300 seconds, ahead of
            // expiry. Without a positive ExpireSeconds it is a fixed 60 seconds.
            var sec = random.Next(8000, 10000);
            double val = sec / 10000.0;
            double refreshSeconds = 60;
            if (callResult != null && callResult.result != null && callResult.result.ExpireSeconds > 0)
            {
                refreshSeconds = callResult.result.ExpireSeconds * val;
            }
            dispatcherTimer.Interval = TimeSpan.FromSeconds(refreshSeconds);
            // Start is called only if the timer is not already running, so a repeated Load keeps a
            // single timer.
            if (!dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Same fetch and render as GetQrcode, but it leaves the timer interval alone.
        /// </summary>
        private void reGetQrcode(object sender, EventArgs e)
        {
            var callResult = ExecWCOTrade(_iCodeSource);//调用获取二维码的接口
            if (callResult == null || callResult.result == null || callResult.result.Url == null || string.IsNullOrEmpty(callResult.result.Url.Trim()))
                return;

            using (var logoStream = Application.GetResourceStream(new Uri(@"/Home/Image/wechat.png", UriKind.Relative)).Stream)
            using (System.Drawing.Image logoImage = System.Drawing.Image.FromStream(logoStream))
            {
                QrCode = QrcodeHelper.CreateQrCode(callResult.result.Url, 140, 140);
            }
        }

        /// <summary>
        /// Builds the request as a dictionary of strings. If the exchange throws, the error is
        /// logged and rsp is returned as it stood, which callers then check for a missing result or
        /// URL.
        /// </summary>
        private Trade.WeChatSer.Entries.Result<WCOAResult> ExecWCOTrade(int source)
        {
            ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
            Trade.WeChatSer.Entries.Result<WCOAResult> rsp = new Trade.WeChatSer.Entries.Result<WCOAResult>();
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("type", "5");
            dic.Add("storeId", RequestCachData.Instance.storeID);
            dic.Add("source", source.ToString());
            // The mac is sent only when MACHelper accepts its format; otherwise it is sent as an
            // empty string.
            string mac = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) ? RequestCachData.Instance.MacId : "";
            dic.Add("mac", mac);
            try
            {
                tradeService.ExcTrade<Trade.WeChatSer.Entries.Result<WCOAResult>>("WeChatOfficialService", "ctrateQRCode", dic, ref rsp);
            }
            catch (System.Exception ex)
            {
                PelveNo.Instance.WriteLog("获取二维码Url失败", ex);
            }
            return rsp;
        }

        /// <summary>
        /// The shape of the JSON payload that arrives on the websocket after a scan.
        /// </summary>
        public class WechatResultData
        {
            public string ftId { get; set; }
            public string storeId { get; set; }
        }
        private RelayCommand load;//Page Load
        public RelayCommand Load
        {
            // The QR code is fetched first, then the scan-notice socket is opened.
            get { return load ?? (load = new RelayCommand(() =>
           {
               GetQrcode();
               DormancyOpen();

           })); }
        }

        private RelayCommand unLoad;//Page UnLoad
        public RelayCommand UnLoad
        {
            get
            {
                return unLoad ?? (unLoad = new RelayCommand(() =>
                {
                    // Clears the inputs, closes the socket and stops the timer, so no refresh or
                    // scan notice arrives after the page is gone.
                    Phone = null;
                    verificationCode = null;
                    HttpWebRevImp.Instance.Close();
                    this.dispatcherTimer.Stop();
                }));
            }
        }

        private RelayCommand login;//Login
        public RelayCommand Login
        {
            get
            {
                return login ?? (login = new RelayCommand(() =>
               {
                   string ftId = "";
                   // CheckEffectiveCase runs only after verification returns 0 with a non-empty
                   // ftId. Otherwise the verification code itself is sent; for example, key
                   // "C00030001" ends up as 3001 under "verification".
                   int iResult = VerificationInformation(ref ftId);
                   if (iResult == 0 && !string.IsNullOrEmpty(ftId))
                   {
                       iResult = this.CheckEffectiveCase(ftId);
                   }
                   Messenger.Default.Send<int>(iResult, "verification");
               }));
            }
        }

        /// <summary>
        /// Returns -1 on an exception and -2 when the response has no returnCode key. Key
        /// "C00010000" gives 0 and stores ftId, the phone and LoginChannel 2 on UserInfoDmn. The
        /// five listed keys map to 3001, 3006, 3007, 3009 and 3010. Any other key gives -11.
        /// </summary>
        public int VerificationInformation(ref string ftId)
        {
            ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
            // Null becomes an empty string, and all spaces are removed from both the phone and the
            // code.
            string phone = (Phone ?? "").Replace(" ", "");
            SMSVerificationReq req = new SMSVerificationReq()
            {
                phone = phone,
                msgCode = (VerificationCode ?? "").Replace(" ", "")
            };
            Trade.Compliance.Entries.Result<SMSVerificationRspData> rsp = new Trade.Compliance.Entries.Result<SMSVerificationRspData>();
            try
            {
                tradeService.ExcTrade<SMSVerificationReq, Trade.Compliance.Entries.Result<SMSVerificationRspData>>("ComplianceService", "SMSVerification", req, ref rsp);
            }
            catch (System.Exception ex)
            {
                PelveNo.Instance.WriteLog("验证手机号，验证码失败" + ex.Message);
                return -1;
            }

            if (rsp != null && rsp.returnCode != null && rsp.returnCode.key != null)
            {
                if (rsp.returnCode.content != null && rsp.returnCode.value != null)
                {
                    // Logged only when both value and content are present.
                    PelveNo.Instance.WriteLog(rsp.returnCode.key + rsp.returnCode.value + rsp.returnCode.content);
                }

                if (string.Equals(rsp.returnCode.key, "C00010000"))
                {
                    ftId = rsp.data.ftId;
                    UserInfoDmn.Instance.MobilePhoneNo = phone;
                    UserInfoDmn.Instance.ftId = ftId;
                    UserInfoDmn.Instance.LoginChannel = 2;
                    return 0;
                }
                else if (string.Equals(rsp.returnCode.key, "C00030001"))
                {
                    return 3001;
                }
                else if (string.Equals(rsp.returnCode.key, "C00030006"))
                {
                    return 3006;
                }
                else if (string.Equals(rsp.returnCode.key, "C00030007"))
                {
                    return 3007;
                }
                else if (string.Equals(rsp.returnCode.key, "C00030009"))
                {
                    return 3009;
                }
                else if (string.Equals(rsp.returnCode.key, "C00030010"))
                {
                    return 3010;
                }
                return -11;
            }
            else
            {
                PelveNo.Instance.WriteLog("验证手机号，验证码失败 rsp==null");
                return -2;
            }
        }


        public void DormancyClose()
        {
            // Paired with DormancyOpen; it closes the same HttpWebRevImp connection that UnLoad
            // closes.
            HttpWebRevImp.Instance.Close();
        }

        public void DormancyOpen()
        {
            HttpWebRevImp.Instance.ConnectWs(HandleWScanNotice, null);
        }

        /// <summary>
        /// Decodes the raw bytes as UTF-8 JSON. If they parse, ftId is stored and the case check
        /// decides the result. If they do not, the result stays 0. LoginChannel is set to 1 in both
        /// cases.
        /// </summary>
        private void HandleWScanNotice(object s, MessageEventArgs ea)
        {
            string data = System.Text.Encoding.UTF8.GetString(ea.RawData);
            PelveNo.Instance.WriteLog("接受到微信扫码回调通知：" + data);
            WechatResultData wData = JsonDeal.JsonToObject<WechatResultData>(data);
            int iResult = 0;
            if (wData != null)
            {
                UserInfoDmn.Instance.ftId = wData.ftId;
                iResult = this.CheckEffectiveCase(wData.ftId);
            }
            UserInfoDmn.Instance.LoginChannel = 1;
            Messenger.Default.Send<int>(iResult, "WeChatLogin");
        }

        /// <summary>
        /// Returns -101 on an exception and -102 when there is no returnCode key. The four listed
        /// keys map to 3002, 3003, 3008 and 3014. Every other key, with no branch returning 0,
        /// gives 199.
        /// </summary>
        public int CheckEffectiveCase(string ftId)
        {
            ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
            IsEffectiveCaseReq req = new IsEffectiveCaseReq()
            {
                ftId = ftId
            };
            Trade.Compliance.Entries.Result<string> rsp = new Trade.Compliance.Entries.Result<string>();
            try
            {
                tradeService.ExcTrade<IsEffectiveCaseReq, Trade.Compliance.Entries.Result<string>>("ComplianceService", "IsEffectiveCase", req, ref rsp);
            }
            catch (System.Exception ex)
            {
                PelveNo.Instance.WriteLog("验证用户是否具有有效病例失败" + ex.Message);
                return -101;
            }

            if (rsp != null && rsp.returnCode != null && rsp.returnCode.key != null)
            {
                // The key and the content are logged for every response that carries a key.
                PelveNo.Instance.WriteLog(rsp.returnCode.key + "|" + rsp.returnCode.content);
                if (string.Equals(rsp.returnCode.key, "C00030002"))
                {
                    return 3002;
                }
                else if (string.Equals(rsp.returnCode.key, "C00030003"))
                {
                    return 3003;
                }
                else if (string.Equals(rsp.returnCode.key, "C00030008"))
                {
                    return 3008;
                }
                else if (string.Equals(rsp.returnCode.key, "C00030014"))
                {
                    return 3014;
                }
                return 199;
            }
            else
            {
                return -102;
            }
        }
    }
}
