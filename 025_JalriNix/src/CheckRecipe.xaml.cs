/*
 * Lets a customer give a phone number in one of two ways: typing it on an on-screen keypad, or
 * scanning a QR code so that a phone number arrives over a WebSocket. On load, the QR image is
 * built once, the input is reset and the socket is opened. Both paths store "phoneNum" as a flow
 * resource and call OnNextRequest to move the flow on. Unloading the control closes the socket.
 * Validation errors appear in errTips for three seconds.
 */
using DradaRio;
using LORVETRO.UI.StepNode;
using JalriNix.Common;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WebSocketSharp;

namespace JalriNix
{
    /// <summary>
    /// CheckRecipe.xaml 的交互逻辑
    /// </summary>
    public partial class CheckRecipe : StepNodeBase
    {
        public CheckRecipe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stays false until the first Loaded event, so the QR code is built only once per
        /// instance.
        /// </summary>
        bool isInit = false;
        private void InitQecode()
        {
            // With picture style 2, a bundled QR image is shown. Otherwise the image is generated
            // from the configured service URL and the store ID, and nothing is set if that URL is
            // empty.
            if (MainWindow.kPicStyle == 2)
            {
                qrcode.Source = new BitmapImage(new Uri("gzt_logo/qrcode.png", UriKind.Relative));
            }
            else
            {
                string qrcodeUrl = AppNetConfigSetting.GetValue("QrcodeServie");
                if (!String.IsNullOrEmpty(qrcodeUrl))
                {
                    // Adds a slash only when the configured base URL lacks one, so "app.jsp" is
                    // appended as a path segment.
                    if (qrcodeUrl[(qrcodeUrl.Length - 1)] != '/')
                    {
                        qrcodeUrl += "/";
                    }
                    string url = qrcodeUrl + "app.jsp?fendavel.chufanginfo=" + AppConfigSetting.GetValue("storeID");
                    SyreTia.Log.PelveNo.Instance.WriteLog("咨询记录 二维码URL:" + url, SyreTia.Log.PelveNoTypeEnum.Info);
                    qrcode.Source = QrcodeHelper.CreateQrCode(url, 240, 240);
                }
            }
            qrcodeTitle.Text = AppDmn.Instance.GetPicUrl("qrcode_title");
        }

        /// <summary>
        /// Switches between the keypad view and the QR view by the radio button's text. Choosing
        /// the keypad view also clears any earlier input.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            var item = e.Source as RadioButton;
            if (item.Content as string == "手机号")
            {
                banner.Source = new BitmapImage(new Uri("/pic/back_phone.png", UriKind.Relative));
                numInput.Visibility = Visibility.Visible;
                qrcode.Visibility = Visibility.Collapsed;
                tbx_phone.Clear();
            }
            else if (item.Content as string == "扫一扫")
            {
                banner.Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.CheckRecipeBackgroud), UriKind.Relative));
                numInput.Visibility = Visibility.Collapsed;
                qrcode.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Keypad handler. The box holds at most 11 digits, grouped 3-4-4 with spaces, for example
        /// "138 1234 5678".
        /// </summary>
        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            var item = e.Source as Button;
            var content = item.Content as string;

            if (content == "清空")
            {
                tbx_phone.Clear();
                return;
            }

            if (content == "删除")
            {
                // Trailing spaces are trimmed first, so one press removes a digit and not just a
                // separator. For example, "138 " becomes "13".
                tbx_phone.Text = tbx_phone.Text.TrimEnd(' ');
                if (tbx_phone.Text.Length > 0)
                    tbx_phone.Text = tbx_phone.Text.Remove(tbx_phone.Text.Length - 1, 1);
                return;
            }

            // Stops input once 11 digits are present. Spaces do not count toward the limit.
            if (tbx_phone.Text.Replace(" ", "").Length > (10))
                return;

            tbx_phone.AppendText(content);
            // Adds a separator after the 3rd and 7th digit. For example, typing "8" into "13"
            // gives "138 ".
            if (tbx_phone.Text.Replace(" ", "").Length == 3 || tbx_phone.Text.Replace(" ", "").Length == 7)
                tbx_phone.AppendText(" ");
        }

        /// <summary>
        /// 输入完成，输入备案手机号查询
        /// </summary>
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled while the number is checked and enabled again on every exit
            // path.
            var btn = sender as Button;
            btn.IsEnabled = false;
            var phone = tbx_phone.Text.Replace(" ", "");
            // Needs exactly 11 digits that match a mobile-number pattern beginning with 1.
            if (phone.Length != 11 || !Regex.IsMatch(phone, @"^1(3[0-9]|4[57]|5[0-35-9]|6[0-9]|7[013678]|8[0-9]|9[0-9])\d{8}$"))
            {
                DisplayErr("请输入正确手机号");
                btn.IsEnabled = true;
                return;
            }

            // This keypad path also sets "isFirst" to true; the WebSocket path does not.
            SetFlowResource("phoneNum", phone);
            SetFlowResource("isFirst", true);
            OnNextRequest();

            btn.IsEnabled = true;
        }

        /// <summary>
        /// Opens a socket to the recipe service for this store. The MAC address is added only when
        /// haveMac is true, and the Loaded handler never passes true. Exceptions are logged and
        /// swallowed, so a failed connection leaves only the keypad path working.
        /// </summary>
        private void ConnectWs(bool haveMac = false)
        {
            try
            {
                string macId = SyreTia.Utility.MACHelper.IsCorrectFormat(LORVETRO.Trade.RequestCachData.Instance.MacId) ? LORVETRO.Trade.RequestCachData.Instance.MacId : "";


                string wsUrl = null;
                if (haveMac)
                    wsUrl = string.Format("{0}ws?storeId={1}&mac={2}", AppNetConfigSetting.GetValue("RecipeWsService"), AppConfigSetting.GetValue("storeId"), macId);
                else
                    wsUrl = string.Format("{0}ws?storeId={1}", AppNetConfigSetting.GetValue("RecipeWsService"), AppConfigSetting.GetValue("storeId"));

                wsClient = new WebSocket(wsUrl);

                wsClient.OnError += (sender, e) =>
                {
                    App.OSSLog.Info("RecipePage " + e.Message);
                };

                wsClient.OnMessage += (sender, e) =>
                {
                    // Socket events arrive off the UI thread, so the work is marshalled through
                    // the Dispatcher before flow resources are touched. The first message is taken
                    // as the phone number, and the socket is then closed.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SetFlowResource("phoneNum", e.Data.Replace(" ", ""));
                        OnNextRequest();
                        wsClient.Close();
                    }), new object[0]);
                };
                wsClient.Connect();
            }
            catch (Exception x)
            {
                App.OSSLog.Info(x.Message);
            }
        }

        /// <summary>
        /// Replaced on each connect and closed on unload.
        /// </summary>
        WebSocket wsClient;
        private void CloseWs()
        {
            wsClient?.Close();
        }

        /// <summary>
        /// Static, so one timer is shared by every CheckRecipe instance.
        /// </summary>
        static DispatcherTimer timer = new DispatcherTimer();

        private void DisplayErr(string err)
        {
            errTips.Text = err;
            errTips.Visibility = Visibility.Visible;
            timer.Interval = TimeSpan.FromSeconds(3);
            // Unsubscribing before subscribing keeps repeated errors from attaching the handler
            // more than once.
            timer.Tick -= ErrTimer_Tick;
            timer.Tick += ErrTimer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Hides the error and detaches itself, so the shared timer fires only once per error
        /// shown.
        /// </summary>
        private void ErrTimer_Tick(object sender, EventArgs e)
        {
            errTips.Visibility = Visibility.Hidden;
            timer.Stop();
            timer.Tick -= ErrTimer_Tick;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit == false)
            {
                InitQecode();
                isInit = true;
            }

            errTips.Visibility = Visibility.Hidden;
            tbx_phone.Clear();
            // A new socket is opened on every load, to match the close done on unload.
            ConnectWs();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseWs();
        }
    }
}
