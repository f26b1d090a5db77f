/*
 * Shows the two registration QR codes for this step: on load it fills a WeChat image and an Alipay
 * image, each from a URL requested from the configured WCOAServer service with the store id and
 * this terminal's MAC. Each request runs on a background task, and its outcome is applied on the
 * UI thread through the Dispatcher, showing either the QR image or that code's failure marker. The
 * WeChat URL is kept after the first success and encoded locally with an icon in the middle. The
 * Alipay URL is loaded directly as an image and reused only while its computed expiry window
 * lasts.
 */
using SyreTia.Utility;
using LORVETRO.Trade;
using JalriNix.Common;
using log4net;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalriNix.Home
{
    /// <summary>
    /// IncludeEphedrineRegister.xaml 的交互逻辑
    /// </summary>
    public partial class IncludeEphedrineRegister : LORVETRO.UI.StepNode.StepNodeBase
    {
        public IncludeEphedrineRegister()
        {
            InitializeComponent();
            // Read once per instance. Both QR requests put this value in their storeId query
            // parameter, so an empty config value is sent as an empty storeId.
            storeId = AppConfigSetting.GetValue("storeID");
        }

        /// <summary>
        /// 门店id
        /// </summary>
        private string storeId;

        /// <summary>
        /// 微信考证二维码url
        /// </summary>
        private string qrcodeUrl = string.Empty;
        
        /// <summary>
        /// 二维码过期时间
        /// </summary>
        private TimeSpan expiredTimeSpan;
        
        /// <summary>
        /// 上次二维码生成时间
        /// </summary>
        private DateTime lastCreateQrcode;
        
        /// <summary>
        /// 微信二维码url
        /// </summary>
        private string wechatQrcode = string.Empty;
        
        /// <summary>
        /// 微信二维码过期时间
        /// </summary>
        private TimeSpan wechatExpiredTimeSpan;
        
        /// <summary>
        /// 支付宝二维码url
        /// </summary>
        private string alipayQrcode = string.Empty;
        
        /// <summary>
        /// 支付宝二维码过期时间
        /// </summary>
        private TimeSpan alipayExpiredTimeSpan;
        
        /// <summary>
        /// 上次微信二维码生成时间
        /// </summary>
        private DateTime wechatLastCreateQrcode;
        
        /// <summary>
        /// 上次支付宝二维码生成时间
        /// </summary>
        private DateTime alipayLastCreateQrcode;

        /// <summary>
        /// 微信二维码生成
        /// </summary>
        private void GetWechatQrcode()
        {
            // The failure marker is hidden first so a retry starts clean. Once a WeChat URL has
            // been fetched it stays in wechatQrcode, and later loads only re-render it without a
            // new request.
            wechatFail.Visibility = Visibility.Hidden;
            if (!string.IsNullOrEmpty(wechatQrcode))
            {
                // The WeChat icon is read from an application resource, and QrcodeHelper encodes
                // the URL text together with this icon.
                using (var iconStream = Application.GetResourceStream(new Uri(@"/Home/Image/wechat.png", UriKind.Relative)).Stream)
                using (System.Drawing.Image CenterImage = System.Drawing.Image.FromStream(iconStream))
                {
                    wQrcode.Source = JalriNix.Common.QrcodeHelper.CreateIconQrcode(wechatQrcode, CenterImage, 160, 160);
                }
            }
            else
            {
                //公众号服务地址
                string wcoaServer = AppConfigSetting.GetValue("WCOAServer");
                // Without a configured service address no request is made and the failure marker
                // is shown.
                if (string.IsNullOrEmpty(wcoaServer))
                {
                    App.OSSLog.Info("获取公众号服务地址失败");
                    wechatFail.Visibility = Visibility.Visible;
                    return;
                }

                // The terminal MAC is sent only if MACHelper accepts its format. Otherwise
                // MacAddress is null, and string concatenation leaves the mac parameter empty.
                var MacAddress = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) == true ? RequestCachData.Instance.MacId : null;
                // The WeChat and Alipay requests go to the same action and differ only in the type
                // and variable parameters.
                wcoaServer += @"WeChatOfficialService/qRCodewx/WeChatAalipayQRCode.action?type=3&storeId=" + storeId + @"&variable=0&mac=" + MacAddress;
                HttpWebService webService = new HttpWebService();
                JalriNix.Result<JalriNix.WCOAResult> result = new JalriNix.Result<JalriNix.WCOAResult>();
                // The request runs on a thread-pool task so the UI thread is not blocked. The
                // lambda captures the local result, so the object GetHttpData writes through its
                // ref parameter is the same one the continuation reads.
                Task<bool> t = Task.Factory.StartNew(() =>
                {
                    return webService.GetHttpData<JalriNix.Result<JalriNix.WCOAResult>>(wcoaServer, ref result, 15000);
                });
                t.ContinueWith((parentTask) =>
                {
                    // The continuation runs off the UI thread, so every control update is
                    // marshalled back through the Dispatcher.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (parentTask.Result)
                        {
                            // A successful call that returns no result or an empty Url is still
                            // treated as a failure.
                            if (result == null || result.result == null || string.IsNullOrEmpty(result.result.Url))
                            {
                                wechatFail.Visibility = Visibility.Visible;
                                return;
                            }
                            wechatQrcode = result.result.Url;

                            using (var iconStream = Application.GetResourceStream(new Uri(@"/Home/Image/wechat.png", UriKind.Relative)).Stream)
                            using (System.Drawing.Image CenterImage = System.Drawing.Image.FromStream(iconStream))
                            {
                                wQrcode.Source = JalriNix.Common.QrcodeHelper.CreateIconQrcode(wechatQrcode, CenterImage, 160, 160);
                            }
                        }
                        else
                        {
                            wechatFail.Visibility = Visibility.Visible;
                        }
                    }));
                });
            }
        }

        /// <summary>
        /// 支付宝二维码生成
        /// </summary>
        private void GetAlipayQrcode()
        {
            // Unlike WeChat, a cached Alipay URL is reused only while its age is within
            // alipayExpiredTimeSpan. Before the first success the URL is empty, so the first load
            // always fetches.
            alipayFail.Visibility = Visibility.Hidden;
            // 支付宝二维码赋值

            if (!string.IsNullOrEmpty(alipayQrcode) && DateTime.Now.Subtract(alipayLastCreateQrcode) <= alipayExpiredTimeSpan)
            {
                // The Alipay URL is not encoded locally; it is loaded directly as the image
                // source.
                aQrcode.Source = new BitmapImage(new Uri(alipayQrcode, UriKind.RelativeOrAbsolute));
            }
            else
            {
                //公众号服务地址
                string wcoaServer = AppConfigSetting.GetValue("WCOAServer");
                if (string.IsNullOrEmpty(wcoaServer))
                {
                    App.OSSLog.Info("获取公众号服务地址失败");
                    alipayFail.Visibility = Visibility.Visible;
                    return;
                }
                var MacAddress = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) == true ? RequestCachData.Instance.MacId : null;
                wcoaServer += @"WeChatOfficialService/qRCodewx/WeChatAalipayQRCode.action?storeId=" + storeId + @"&variable=1&mac=" + MacAddress;

                HttpWebService webService = new HttpWebService();
                JalriNix.Result<JalriNix.WCOAResult> result = new JalriNix.Result<JalriNix.WCOAResult>();
                // Here the request and the dispatch share one task body, so the UI update is
                // queued only after GetHttpData returns.
                Task t = Task.Factory.StartNew(() =>
                {
                    bool isGet = webService.GetHttpData<JalriNix.Result<JalriNix.WCOAResult>>(wcoaServer, ref result, 15000);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (isGet)
                        {
                            if (result == null || result.result == null || string.IsNullOrEmpty(result.result.Url))
                            {
                                alipayFail.Visibility = Visibility.Visible;
                                return;
                            }
                            alipayQrcode = result.result.Url;
                            // After the image is shown, the reuse window is stored as
                            // ExpireSeconds minus 15 minutes, measured from DateTime.Now. An
                            // ExpireSeconds of 3600 gives 45 minutes, while anything under 900
                            // gives a negative window, so the URL is never reused.
                            aQrcode.Source = new BitmapImage(new Uri(alipayQrcode, UriKind.RelativeOrAbsolute));
                            // 保存支付宝二维码二维码参数
                            alipayExpiredTimeSpan = TimeSpan.FromSeconds(result.result.ExpireSeconds).Add(TimeSpan.FromMinutes(-15));
                            alipayLastCreateQrcode = DateTime.Now;
                        }
                        else
                        {
                            alipayFail.Visibility = Visibility.Visible;
                        }
                    }));
                });
            }
        }

        /// <summary>
        /// 控件加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 获取微信二维码
            GetWechatQrcode();
            // 获取支付宝二维码
            GetAlipayQrcode();
        }

        /// <summary>
        /// 登记记录：流程下一步
        /// </summary>
        private void HistoryBtn_Click(object sender, RoutedEventArgs e)
        {
            OnNextRequest();
        }
    }
}
