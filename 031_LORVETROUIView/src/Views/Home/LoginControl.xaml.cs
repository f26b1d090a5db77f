/*
 * Runs the login step, where the user either enters a phone number with an SMS code or scans a
 * WeChat code. The numeric result of that check arrives by messenger and picks the next step
 * through ConditionNextSkip and OnNextRequest. Requesting a code calls the trade service's
 * pcSendMsg. On success it starts a one-second DispatcherTimer that keeps the code button disabled
 * for 60 seconds. Placeholder and error texts are written into the text boxes themselves, with the
 * font size selecting their color, and the focus and text-change handlers clear, restore and
 * validate them while enabling the buttons.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.SysPara;
using DradaRio.User;
using LORVETRO.UI.StepNode;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.Compliance.Entries;


namespace LORVETRO.UI.View.Views.Home
{
    /// <summary>
    /// 目前业务：登录。
    /// </summary>
    public partial class LoginControl : StepNodeBase
    {
        #region 变量
        // 获取验证码计时器
        public DispatcherTimer timer;
        /// <summary>
        /// Btn and textblock are set only when a code request succeeds. countTimer and
        /// loginBtn_Click use them to restore the last button that started the countdown.
        /// </summary>
        private Button Btn;
        private TextBlock textblock;
        /// <summary>
        /// Seconds left on the countdown. It is reset to 60 whenever the countdown ends or is
        /// cancelled.
        /// </summary>
        private int count = 60;
        /// <summary>
        /// Lets loginBtn_Click cancel the countdown only once; verification and UserControl_Loaded
        /// set it back to true.
        /// </summary>
        private Boolean isFirst = true;
        #endregion

        /// <summary>
        /// 计时器事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void countTimer(object sender, EventArgs e)
        {
            // Runs once a second. The label shows 59, 58 … 1; when count reaches 0 the button is
            // re-enabled and recolored, count returns to 60 and the timer stops.
            count--;
            textblock.Text = count + " 重新获取";
            if (count < 1)
            {
                Btn.IsEnabled = true;
                Btn.Background = null;
                textblock.Foreground = new SolidColorBrush { Color = Color.FromRgb(51, 153, 255) };
                textblock.Text = "获取验证码";
                count = 60;
                timer?.Stop();
            }
        }

        /// <summary>
        /// 登录初始
        /// </summary>
        public LoginControl()
        {
            this.InitializeComponent();
            // Phone results go straight to PhoneLogin on the sender's thread, while WechatLogin
            // marshals WeChat results onto the UI thread.
            Messenger.Default.Register<int>(this, "verification", PhoneLogin);
            //扫描微信接收回调
            Messenger.Default.Register<int>(this, "WeChatLogin", WechatLogin);
            if (timer == null) { timer = new DispatcherTimer(); }
            timer.Interval = TimeSpan.FromSeconds(1);
            // The tick handler is attached only here. Button_Click_1 only starts the timer, so
            // each tick runs countTimer.
            timer.Tick += countTimer;
        }

        /// <summary>
        /// 验证登录
        /// </summary>
        /// <param name="type"></param>
        /// <param name="result"></param>
        public void verification(int type, int result)
        {
            // type is 1 for WeChat and 2 for phone, as passed by WechatLogin and PhoneLogin. Code
            // 3002 requests the doctor-list step and then calls StartNewBusiness, while 3003 and
            // 3011 branch on type. The other listed codes only show a popup message, and unknown
            // codes do nothing.
            switch (result)
            {
                case 3002:
                    //跳转医生列表界面 
                    ToDoctorList();
                    UserInfoDmn.Instance.StartNewBusiness();
                    break;
                case 3003:  
                case 3011:
                    if (type == 1) {
                        //跳转微信上传帮助界面
                        PageToWeChatUploadHelp();
                    }
                    else {
                        //界面跳转
                        LoginJump(type);
                    }
                    break;
                case 3008:
                    PromptText.Text = "当日发送验证码次数已超过限制";
                    this.Popup.IsOpen = true;
                    break;
                case 3006:
                case 3009:
                    PromptText.Text = "验证失败";
                    this.Popup.IsOpen = true;
                    break;
                case 3010:
                    PromptText.Text = "验证码已失效";
                    this.Popup.IsOpen = true;
                    break;
                case 3007://用户为空
                    PromptText.Text = "用户不存在";
                    this.Popup.IsOpen = true;
                    break;
                case 3004:
                case 3005:
                    PromptText.Text = "获取用户病历信息失败";
                    this.Popup.IsOpen = true;
                    break;
                default:
                    break;
            }
            // Whatever the result, login stays disabled until an input changes again. isFirst is
            // reset so the next login click cancels the countdown again.
            loginBtn.IsEnabled = false;
            isFirst = true;
        }

        /// <summary>
        /// 手机端登录
        /// </summary>
        /// <param name="data">验证结果</param>
        public void PhoneLogin(int data)
        {
            verification(2, data);
        }

        /// <summary>
        /// 扫描微信登录
        /// </summary>
        /// <param name="data">验证结果</param>
        public void WechatLogin(int data)
        {
            // Invoke blocks the messenger's sending thread until the result has been handled on
            // the UI thread.
            this.Dispatcher.Invoke(new Action<int>((int para) =>
            {
                PelveNo.Instance.WriteLog("接受到微信扫码回调通知：Dispatcher.CurrentDispatcher.BeginInvoke ：" + para);
                verification(1, para);
            }), data);
        }

        /// <summary>
        /// 页面跳转
        /// </summary>
        /// <param name="type">页面类型</param>
        public void LoginJump(int type) 
        { 
            // The branch key is assigned before OnNextRequest, so it is already in place when the
            // next step is requested.
            ConditionNextSkip = "无效病例";
            OnNextRequest();
        }

        /// <summary>
        /// 跳转手机拍照界面
        /// </summary>
        public void PageToWeChatUploadHelp() 
        { 
            ConditionNextSkip = "扫码登记且无效病例";
            OnNextRequest();
        }

        /// <summary>
        ///  接诊列表界面
        /// </summary>
        public void ToDoctorList() {
            //跳转医生列表界面 
            ConditionNextSkip = "有效病例或未审核";
            OnNextRequest();
        }

        /// <summary>
        /// 加载完成后做的事情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            isFirst = true;
            // If phone entry is disabled, its column and the separator collapse. WeChat is checked
            // only otherwise, so with both disabled only the phone column is hidden.
            if (ParasConditionContainer.Instance["PhoneNoInputToDoctorEnable"].IsSysParaValid == false)
            {
                splitGridColumn.Width = new GridLength(0);
                phoneGridColumn.Width = new GridLength(0);
            }
            else if (ParasConditionContainer.Instance["WeChatScavengToDoctorEnable"].IsSysParaValid == false)
            {
                splitGridColumn.Width = new GridLength(0);
                wechatGridColumn.Width = new GridLength(0);
            }
        }

        /// <summary>
        /// 不登录按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Both inputs are cleared before leaving, so coming back to this step shows no old
            // number or code.
            phone.Text = "";
            verificationCode.Text = "";
            ConditionNextSkip = "先看看";
            OnNextRequest();
        }

        /// <summary>
        /// 获取验证码按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            ITradeInterface tradeInterface = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            CplSendMsgReq req = new CplSendMsgReq();
            // Spaces are removed before sending, so "138 0013 8000" is sent as "13800138000".
            req.phone = phone.Text.Replace(" ", "");
            Result<string> rsp = new Result<string>();
            try
            {
                // rsp is filled through ref. An exception shows the failure prompt and returns
                // before any countdown starts.
                tradeInterface.ExcTrade<CplSendMsgReq, Result<string>>("ComplianceService", "pcSendMsg", req, ref rsp);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("获取验证码失败", ex);
                this.PromptText.Text = "获取验证码失败";
                this.Popup.IsOpen = true;
                return;
            }
            // A null response or null return code is only logged; no popup is shown.
            if (rsp != null && rsp.returnCode != null)
            {
                if (string.Equals(rsp.returnCode.key, "C00010000"))
                {   //key：C00010000，获取验证码成功；
                    //开始计时
                    this.Btn = sender as Button;
                    Btn.IsEnabled = false;
                    Btn.Background = new SolidColorBrush { Color = Color.FromRgb(200, 200, 200) };
                    textblock = Btn.Content as TextBlock;
                    textblock.Foreground = new SolidColorBrush { Color = Color.FromRgb(100, 100, 100) };

                    if (timer == null) { timer = new DispatcherTimer(); }
                    // A timer that is already running is left alone, so a second success does not
                    // restart the count.
                    if (!timer.IsEnabled)
                    {
                        timer.Start();
                    }
                }
                else if (string.Equals(rsp.returnCode.key, "C00030008"))
                {   //发送次数大于3次
                    this.PromptText.Text = "发送验证码次数已超过限制";
                    this.Popup.IsOpen = true;
                }
                else
                {
                    this.PromptText.Text = "获取验证码失败";
                    this.Popup.IsOpen = true;
                    PelveNo.Instance.WriteLog("登录获取验证码失败 pcComplianceService/pcSendMsg rsp.returnCode.key=" + rsp.returnCode.key);
                }
            }
            else
            {
                PelveNo.Instance.WriteLog("登录获取验证码 rsp==null");
            }
        }

        /// <summary>
        /// TextBox 文本改变
        /// </summary>
        /// <param name="box">TextBox</param>
        /// <param name="str">字符串</param>
        /// <param name="fontSize">字体大小</param>
        public void textChange(TextBox box, String str, int fontSize)
        {
            // Font size doubles as a state flag: 14 is the grey placeholder, 18 the dark color for
            // real input and 15 the red error message. Any other size leaves the color unchanged.
            box.Text = str;
            box.FontSize = fontSize;
            if (fontSize == 14)
            {
                box.Foreground = new SolidColorBrush { Color = Color.FromRgb(104, 104, 104) };
            }
            else if (fontSize == 18)
            {
                box.Foreground = new SolidColorBrush { Color = Color.FromRgb(0, 34, 64) };
            }
            else if (fontSize == 15)
            {
                box.Foreground = new SolidColorBrush { Color = Color.FromRgb(163, 21, 21) };
            }
        }

        /// <summary>
        /// 手机号 X 按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            phone.Text = "";
            textChange(phone, "请输入手机号", 14);

        }

        /// <summary>
        /// 手机号获得焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void phone_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus clears only the placeholder or the error message; a number the user typed
            // stays.
            if (phone.Text == "请输入手机号" || phone.Text == "手机号格式不正确!")
            {
                textChange(phone, "", 18);
            }
        }

        /// <summary>
        /// 手机号失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void phone_LostFocus(object sender, RoutedEventArgs e)
        {
            // Empty input restores the placeholder. A space-free number that is not 11 characters
            // long, or that fails RegexDeal.CheckPhoneNo, is replaced by the error text. Only a
            // valid number enables the code button inside the verification box's template.
            String str = phone.Text.Replace(" ", "");

            if (string.IsNullOrEmpty(str))
            {
                textChange(phone, "请输入手机号", 14);
                SetTemplateItemIsEnabledByName(verificationCode, "codeBtn", false);
            }
            else if (str.Length != 11 || !RegexDeal.CheckPhoneNo(str))
            {
                textChange(phone, "手机号格式不正确!", 15);
                SetTemplateItemIsEnabledByName(verificationCode, "codeBtn", false);
            }
            else
            {
                SetTemplateItemIsEnabledByName(verificationCode, "codeBtn", true);
            }
        }

        private void SetTemplateItemIsEnabledByName(System.Windows.Controls.Control source, string name, bool flag)
        {
            // The named element lives in the control template of source, so Template.FindName
            // looks it up. If no element has that name, nothing changes.
            if (source.Template.FindName(name, source) is FrameworkElement targetElement)
            {
                targetElement.IsEnabled = flag;
            }
        }

        /// <summary>
        /// 验证码获得焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void verificationCode_GotFocus(object sender, RoutedEventArgs e)
        {
            if (verificationCode.Text == "请输入验证码")
            {
                textChange(verificationCode, "", 18);
            }
        }

        /// <summary>
        /// 验证码失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void verificationCode_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(verificationCode.Text))
            {
                textChange(verificationCode, "请输入验证码", 14);
            }
        }

        /// <summary>
        /// 手机号验证登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loginBtn_Click(object sender, RoutedEventArgs e)
        {
            // The click only cancels the countdown and restores the code button, and isFirst
            // limits this to the first click.
            if (isFirst)
            {
                isFirst = false;
                //停止计时
                timer?.Stop();
                count = 60;
                if (Btn != null)
                {
                    Btn.IsEnabled = true;
                    Btn.Background = null;
                    textblock.Foreground = new SolidColorBrush { Color = Color.FromRgb(51, 153, 255) };
                    textblock.Text = "获取验证码";
                }
            }
        }

        /// <summary>
        /// 手机号变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void phone_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Once the space-free number reaches 11 characters, the text is replaced by its first
            // 11 non-space characters; for example, "138 0013 80001" becomes "13800138000".
            if (phone.Text.Replace(" ", "").Length > 10)
            {
                phone.Text = phone.Text.Replace(" ", "").Substring(0, 11);
            }

            LoingBthIsEnabled();
        }

        /// <summary>
        /// 登录按钮状态
        /// </summary>
        public void LoingBthIsEnabled()
        {
            // The null checks cover TextChanged firing before InitializeComponent has assigned
            // every named field.
            if (phone != null && verificationCode != null && loginBtn != null)
            {
                // Login needs at least 11 space-free phone characters and a code that parses as an
                // int. The placeholder text, or a code such as "12a4", keeps the button disabled.
                if (phone.Text.Replace(" ", "").Length > 10 && !string.IsNullOrEmpty(verificationCode.Text) && int.TryParse(verificationCode.Text, out int num))
                {
                    loginBtn.IsEnabled = true;
                }
                else
                {
                    loginBtn.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// 验证码变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void verificationCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (verificationCode.Text.Length > 6)
            {
                // Caps the code at 6 characters, so "1234567" becomes "123456".
                verificationCode.Text = verificationCode.Text.Substring(0, 6);
            }

            LoingBthIsEnabled();
        }

        /// <summary>
        /// 登录界面初始化
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();
            // Writes the placeholders as text at size 14; the GotFocus handlers recognise these
            // texts and clear them.
            textChange(phone, "请输入手机号", 14);
            textChange(verificationCode, "请输入验证码", 14);
        }

        public override void ClearResource()
        {
            base.ClearResource();
        }

        /// <summary>
        /// "提示关闭按钮"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Popup.IsOpen = false;
        }

        /// <summary>
        /// 提示关闭1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.Popup.IsOpen = false;
        }
    }
}
