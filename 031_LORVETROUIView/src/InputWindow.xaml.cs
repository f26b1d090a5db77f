/*
 * Takes an 11-digit mobile number from an on-screen keypad and displays it in 3-4-4 groups.
 * Depending on the InputWindowType given to the constructor, it either binds the number to the
 * current task's prescription or checks it against the store membership service. Both remote calls
 * go through the trade service from TradeIocFactory and return an int result code: -1 after an
 * exception and -2 for a null response. The close button hides the window rather than closing it,
 * and Window_IsVisibleChanged clears the entry whenever visibility changes. Errors appear in
 * errTips for three seconds.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using DradaRio.Business;
using DradaRio.Prescription;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using InputWindowType = JalriNix.InputWindowType;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// InputWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InputWindow : Window
    {
        /// <summary>
        /// Set once in the constructor. It selects both the title in Window_Loaded and the branch
        /// taken in ButtonOk_Click.
        /// </summary>
        private InputWindowType type;
        /// <summary>
        /// A null or non-numeric TaskId gives 0, as TryParse sets ret to 0 on failure.
        /// </summary>
        public static long kTaskId
        {
            get
            {
                long ret = -1;
                long.TryParse(PrescriptionData.Instance.TaskId, out ret);
                return ret;
            }
        }
        public Action<int, string> CloseCallback;
        public InputWindow(InputWindowType type)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.type = type;
        }

        /// <summary>
        /// Digits are counted without spaces. A digit is ignored once 11 are present. A space is
        /// added after the 3rd and 7th digit, so typing 13812345678 shows "138 1234 5678".
        /// </summary>
        private void numInput_Click(object sender, RoutedEventArgs e)
        {
            Button qButton = e.Source as Button;

            if ((string)qButton.Content == "清空")
            {
                tbx_phone.Clear();
                return;
            }
            else if ((string)qButton.Content == "删除")
            {
                // Trailing spaces are trimmed before a character is removed. Delete on "138 "
                // therefore yields "13", removing both the separator and the digit before it.
                tbx_phone.Text = tbx_phone.Text.TrimEnd(' ');
                if (tbx_phone.Text.Length > 0)
                {
                    tbx_phone.Text = tbx_phone.Text.Remove(tbx_phone.Text.Length - 1, 1);
                    return;
                }
            }
            else
            {
                if (tbx_phone.Text.Replace(" ", "").Length > 10)
                {
                    return;
                }

                tbx_phone.AppendText((string)qButton.Content);
                if (tbx_phone.Text.Replace(" ", "").Length == 3 || tbx_phone.Text.Replace(" ", "").Length == 7)
                {
                    tbx_phone.AppendText(" ");
                }
            }

        }


        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hides instead of closing, so the same instance can be shown again. The visibility
            // handler then clears the number.
            this.Hide();
        }

        /// <summary>
        /// Holds the last number that passed the membership check. Because it is static, all
        /// instances share it and it outlives the window.
        /// </summary>
        public static string Phone_FenreLio = string.Empty;
        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            var phone = tbx_phone.Text.Replace(" ", "");
            // Requires exactly 11 digits starting with 1, followed by an allowed second and third
            // digit. For example, 13812345678 passes, while 12012345678 fails because 2 is not an
            // allowed second digit.
            if (phone.Length != 11 || !Regex.IsMatch(phone, @"^1(3[0-9]|4[57]|5[0-35-9]|6[0-9]|7[013678]|8[0-9]|9[0-9])\d{8}$"))
            {
                DisplayErr("请输入正确手机号");
                return;
            }
            #region 手机验证
            switch (type)
            {
                case InputWindowType.Phone:
                    // Any negative code is a failure. The -1 and -2 produced by BindPhonePres
                    // itself fall through to the generic message.
                    var rtv = BindPhonePres(phone, kTaskId, ConsultBusinessDmn.Instance.code);
                    if (rtv < 0)
                    {
                        PelveNo.Instance.WriteLog($"BindPhonePres failed,rtv:{rtv}");
                        if (rtv == -34)
                            DisplayErr("处方已被绑定");
                        else if (rtv == -35)
                            DisplayErr("药师开的处方不能绑定");
                        else if (rtv == -29)
                            DisplayErr("未找到该业务");
                        else
                            DisplayErr("绑定处方失败");
                        // Swaps the title for failNotice. Window_IsVisibleChanged restores the
                        // title the next time the window is shown.
                        title.Visibility = Visibility.Collapsed;
                        failNotice.Visibility = Visibility.Visible;
                        return;
                    }

                    // Only 0 hides the window and reports the number through CloseCallback. A
                    // positive code leaves the window open with no message.
                    if (rtv == 0)
                    {
                        Hide();
                        this.CloseCallback?.Invoke(rtv, phone);
                    }
                    break;
                case InputWindowType.FenreLioCheck:
                    var ret = FenrelioUserVerify(phone);
                    PelveNo.Instance.WriteLog($"PhoneValidate failed,rtv:{ret}");
                    if (ret == 0)
                    {
                        Phone_FenreLio = phone;
                        // Setting DialogResult closes the window. It is valid only when the window
                        // was opened with ShowDialog.
                        this.DialogResult = true;
                    }
                    else
                    {
                        DisplayErr("对不起，你不是本药店会员用户");
                    }
                    break;
            }
            #endregion 
        }
        /// <summary>
        /// Static, so one timer serves every InputWindow. DisplayErr removes the handler before
        /// adding it, so repeated errors never subscribe it twice. The tick handler hides the
        /// message, stops the timer and unsubscribes.
        /// </summary>
        static System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        private void DisplayErr(string err)
        {

            errTips.Text = err;
            errTips.Visibility = Visibility.Visible;
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Tick -= ErrTimer_Tick;
            timer.Tick += ErrTimer_Tick;
            timer.Start();
        }
        private void ErrTimer_Tick(object sender, EventArgs e)
        {
            errTips.Visibility = Visibility.Collapsed;
            timer.Stop();
            timer.Tick -= ErrTimer_Tick;
        }
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on both show and hide, so the number is cleared either way. Only showing resets
            // the title and failNotice.
            tbx_phone.Text = "";
            if ((bool)e.NewValue)
            {
                title.Visibility = Visibility.Visible;
                failNotice.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// An empty code selects the "PCService" configuration and any other code selects
        /// "PCService_new". The result is the URL configured for commandCode there.
        /// </summary>
        private string GetTradeUrl(string commandCode, string code = null)
        {
            return (TradeIocFactory.GetTradeServiceInstance(false) as ITradeServerConfig)
                 .GetTradeUrl(string.IsNullOrEmpty(code) ? "PCService" : "PCService_new", commandCode);
        }

        public int BindPhonePres(string phone, long busiId, string code = null)
        {
            try
            {
                // Without a code the command is "bindingBusiPres", and with one it is
                // "bindingBusiPresNew". If no URL is configured for bindingBusiPres under the
                // chosen service, "bindingBusiPresDefault" replaces either.
                string commCode = "bindingBusiPres";
                if (!string.IsNullOrEmpty(code)) commCode = "bindingBusiPresNew";

                if (string.IsNullOrEmpty(GetTradeUrl("bindingBusiPres", code)))
                {
                    commCode = "bindingBusiPresDefault";
                }
                var trade = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                BindPhonePresParam reqParam = new BindPhonePresParam();
                // Token, version, flavor and service id are read from the RequestCachData cache at
                // call time.
                reqParam.tokenId = RequestCachData.Instance.tokenId;
                reqParam.phone = phone;
                reqParam.busiId = busiId;
                reqParam.ver__ = RequestCachData.Instance.version;
                reqParam.flavor__ = RequestCachData.Instance.flavor;
                reqParam.serviceId__ = RequestCachData.Instance.serviceId;
                reqParam.code = code;
                Result<object> ret = new Result<object>();
                // ExcTrade receives ret by ref and may replace it, so null is checked after the
                // call. A resultCode that Convert.ToInt32 cannot convert throws and ends in -1.
                trade.ExcTrade("APPMWebService", commCode, reqParam, ref ret);
                if (ret != null)
                {
                    return Convert.ToInt32(ret.resultCode);
                }
                else
                {
                    PelveNo.Instance.WriteLog("LORVETRO.UI.View.InputWindow BindPhonePres response==null");
                    return -2;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View.InputWindow BindPhonePres " + ex.ToString());
                return -1;

            }

        }
        /// <summary>
        /// Follows the same request pattern as BindPhonePres, but uses the "userVerification"
        /// command and sends no busiId or code. ButtonOk_Click treats 0 as a verified member and
        /// any other value as not a member.
        /// </summary>
        public int FenrelioUserVerify(string phone)
        {
            try
            {
                var trade = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                FenrelioUserVerifyReq reqParam = new FenrelioUserVerifyReq();
                reqParam.tokenId = RequestCachData.Instance.tokenId;
                reqParam.flavor__ = RequestCachData.Instance.flavor;
                reqParam.serviceId__ = RequestCachData.Instance.serviceId;
                reqParam.phone = phone;
                reqParam.ver__ = RequestCachData.Instance.version;
                Result<object> ret = new Result<object>();
                trade.ExcTrade("APPMWebService", "userVerification", reqParam, ref ret);
                if (ret != null)
                {
                    return Convert.ToInt32(ret.resultCode);
                }
                else
                {
                    PelveNo.Instance.WriteLog("LORVETRO.UI.View.InputWindow BindPhonePres response==null");
                    return -2;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View.InputWindow BindPhonePres " + ex.ToString());
                return -1;

            }

        }

        /// <summary>
        /// Type values other than the two handled here keep the title defined in the XAML.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            switch (type)
            {
                case InputWindowType.Phone:
                    title.Text = "绑定手机号";
                    break;
                case InputWindowType.FenreLioCheck:
                    title.Text = "药店会员手机号验证";
                    break;
                default:
                    break;
            }
        }
    }
}
