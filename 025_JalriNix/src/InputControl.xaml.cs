/*
 * Phone-binding panel that ties a prescription, identified by busiId and code, to a customer's
 * mobile number in two ways. A keypad builds a spaced number, which ButtonOk_Click validates and
 * sends to BindPhonePres; failure codes become messages shown in the input box. While the panel is
 * loaded, a WebSocket waits for a bind made by scanning a code, and on its first message it shows
 * the masked number and closes. Both routes invoke BindSuccessCallback. The input box doubles as
 * an error display, and its font size marks which mode it is in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using LORVETRO.UI.View.Views.Prescription;
using LORVETRO.UI.View.Mode.SerializableData;
using System.Windows.Controls.Primitives;
using System.Text.RegularExpressions;
using JalriNix.Common;
using SyreTia.Utility;
using DradaRio;
using LORVETRO.Trade;
using System.Net.NetworkInformation;
using SyreTia.Log;
using WebSocketSharp;
using GalaSoft.MvvmLight.Messaging;

namespace JalriNix
{
    /// <summary>
    /// InputControl.xaml 的交互逻辑
    /// </summary>
    public partial class InputControl : UserControl
    {
        public string Located { get; set; }

        public InputControl()
        {
            this.InitializeComponent();
            // If the remote QR image fails to load, a local image and tip text from AppDmn replace
            // it. Each '|' in the tip becomes a carriage return to break the lines.
            qrcode_fenrelio.ImageFailed += (s,ev) =>
            {
                var image = s as Image;
                image.Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.ListPageQr), UriKind.Relative));
                title_fenrelio.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.EvaluatePageDownTips).Replace('|', '\r');
            };
        }

        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            // Font size 30 marks input mode. Any other size means an error message is showing, so
            // the first key press restores the style and wipes the message.
            if (tbx_phone.FontSize != 30)
            {
                tbx_phone.Foreground = Brushes.Black;
                tbx_phone.FontSize = 30;
                tbx_phone.Clear();
            }
            Button btn = e.Source as Button;
            if (btn.Content as string == "清空")
            {
                tbx_phone.Clear();
            }
            else if (btn.Content as string == "删除")
            {
                tbx_phone.Text = tbx_phone.Text.TrimEnd(' ');
                if (tbx_phone.Text.Length > 0)
                    tbx_phone.Text = tbx_phone.Text.Remove(tbx_phone.Text.Length - 1, 1);
            }
            else
            {
                // Digits stop once 11 are present. A space is added after the 3rd and the 7th
                // digit, so 13800138000 shows as 138 0013 8000.
                if (tbx_phone.Text.Replace(" ", "").Length > 10) return;
                tbx_phone.AppendText(btn.Content as string);
                if (tbx_phone.Text.Replace(" ", "").Length == 3 || tbx_phone.Text.Replace(" ", "").Length == 7)
                    tbx_phone.AppendText(" ");
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            string phone = tbx_phone.Text.Replace(" ", "");
            // The pattern needs a leading 1, then one of the listed second and third digit
            // prefixes, then eight more digits.
            if (phone.Length != 11 || !Regex.IsMatch(phone, @"^1(3[0-9]|4[57]|5[0-35-9]|6[0-9]|7[013678]|8[0-9]|9[0-9])\d{8}$"))
            {
                DisplayErr("请输入正确手机号");
                return;
            }

            int ret = APPMWebService.GetInstance().BindPhonePres(phone, busiId, code);
            if (ret < 0)
            {
                App.OSSLog.Info("BindPhonePres failed");
                if (ret == -34)
                {
                    DisplayErr("处方已被绑定");
                }
                else if (ret == -35)
                {
                    DisplayErr("药师开的处方不能绑定");
                }
                else if (ret == -29)
                {
                    DisplayErr("未找到该业务");
                }
                else
                {
                    DisplayErr("绑定失败");
                }
            }
            else if (ret == 0)
            {
                bindSuccess.Visibility = Visibility.Visible;
                // Masks the middle four digits, so 13800138000 becomes 138****8000.
                phone = phone.Remove(3, 4).Insert(3, @"****");
                this.phone.Text = phone;

                BindSuccessCallback();
            }

            // Sent after every bind attempt that passed validation, whatever the result.
            Messenger.Default.Send<object>(null, MessageToken.FillPrescriptionPhone);
        }
        private void DisplayErr(string err)
        {
            tbx_phone.Text = err;
            if (tbx_phone.FontSize != 18)
            {
                tbx_phone.FontSize = 18;
                tbx_phone.Foreground = new SolidColorBrush(Color.FromRgb(0xff, 0x5f, 0x5a));
            }
        }
        public long busiId;
        public string code;
        /// <summary>
        /// Both success paths invoke this without a null check, so it must be set before a bind can
        /// succeed.
        /// </summary>
        public Action BindSuccessCallback;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbx_phone.Clear();
            qrcodeTitle.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.QrcodeTitle);
            // Located must be set before the control loads. For "ep" with kPicStyle 2, no socket
            // is opened.
            if (Located.Equals("ep") && MainWindow.kPicStyle == 2) return;
            ConnectWs();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseWs();
            bindSuccess.Visibility = Visibility.Hidden;
            fenrelio.Visibility = Visibility.Hidden;
            drugResult.Visibility = Visibility.Hidden;
            phone.Text = "";
        }
        WebSocket wsClient;
        void ConnectWs(bool haveMac = false)
        {
            try
            {
                var mac = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) ? RequestCachData.Instance.MacId : null;
                string url = null;
                if (haveMac)
                    url = string.Format("{0}ws?storeId={1}&mac={2}", AppNetConfigSetting.GetValue("RecipeWsService"), AppConfigSetting.GetValue("storeId"), mac);
                else
                    url = string.Format("{0}ws?storeId={1}", AppNetConfigSetting.GetValue("RecipeWsService"), AppConfigSetting.GetValue("storeId"));
                wsClient = new WebSocket(url);

                wsClient.OnError += (sender, e) =>
                {
                    App.OSSLog.Info("RecipePage " + e.Message);
                };
                // This handler runs off the UI thread, so the update is marshalled through the
                // Dispatcher. The payload is taken as the bound phone number and masked the same
                // way as on the keypad path.
                wsClient.OnMessage += (sender, e) =>
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        BindSuccessCallback();

                        this.bindSuccess.Visibility = Visibility.Visible;
                        this.phone.Text = e.Data.Replace(" ", "").Remove(3, 4).Insert(3, @"****");

                        // Closing after the first message allows one bind per load; a fresh socket
                        // is only opened on the next Loaded.
                        wsClient.Close();
                    }));

                };
                wsClient.Connect();
            }
            catch (Exception ee)
            {
                App.OSSLog.Info(ee.Message);
            }
        }

        void CloseWs()
        {
            wsClient?.Close();
        }
    }
}
