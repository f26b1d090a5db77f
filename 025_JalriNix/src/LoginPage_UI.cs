/*
 * Login screen kept as one lazily created instance. The handler reads the account and password,
 * optionally re-checks the device with the server, calls the login service, then runs a fixed
 * chain: URL info, store ERP config, a monthly-bill check, function config, queued background
 * jobs, user info and a version check, and finally swaps the main frame to the home page. Any
 * failing step shows a prompt and returns, leaving the user on this page. The fields are filled
 * through a shared on-screen input dialog, and two hidden gestures can end the program.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using System.Threading;
using LORVETRO.UI.View;
using System.Windows.Threading;
using LORVETRO.UI.View.Mode;
using LORVETRO.Trade;
using AnswerCtl;
using System.Net;//访问Web使用
using BriviNex.Manager;
using SyreTia.Log;
using LORVETRO.Trade.APPMWebService.Entries;
using RequestEntry = LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using DradaRio.Store;

namespace JalriNix
{
    public partial class LoginPage : ContentControl
    {
        /// <summary>
        /// Shared by the three input handlers; if it is null when a handler runs, a new AnswerInput
        /// replaces it.
        /// </summary>
        AnswerInput ai = AnswerInputProxy.Instance.InputFrom;

        #region 单例模式
        private static LoginPage instance;
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once set, and the CompareExchange
        /// inside the lock stores the new page only if the field is still null. The first read
        /// constructs a WPF control, so it should happen on the UI thread.
        /// </summary>
        public static LoginPage Instance {
            get {
                if (instance == null) {
                    lock (SyncRoot) {
                        if (instance == null) {
                            Interlocked.CompareExchange(ref instance, new LoginPage(), null);
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// The exit-gesture window is measured from this time, which is reset only when a click
        /// arrives more than one second after it.
        /// </summary>
        DateTime imglastClickTime;//记录上次图片被点击时的时间
        int imgTimeSpanClickCount = 0;//限定时间内,图片点击计数器

        /// <summary>
        /// Kept static so a later login attempt can close the prompt left by an earlier one before
        /// showing a new one.
        /// </summary>
        public static LORVETRO.UI.View.Views.Home.PromptWindow3 ModalPrompt;

        public  LoginPage()
        {
            InitializeComponent();
            imglastClickTime = DateTime.Now;
            // Preview (tunnelling) mouse-up is used so these handlers still receive the click if
            // the control marks the bubbling event as handled.
            LP_Accout.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(LP_Accout_MouseClick);
            LP_Password.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(LP_Password_MouseClick);

        }

        private void LoginButton_Click(object sender, RoutedEventArgs e)
        {
            //设置弹窗可见
            MainWindow.kPromptBox.Topmost = true;

            // Only an exactly empty string is rejected; whitespace passes through to the server.
            if (LP_Accout.Text == "") {
                MainWindow.kPromptBox.LoginSetPromptText("请输入账号");
                return;
            }

            if (LP_Password.Password == "") {
                MainWindow.kPromptBox.LoginSetPromptText("请输入密码");
                return;
            }

            //软件网络验证
            if (MainWindow.kVerifyDeviceValue == -32 || MainWindow.kVerifyDeviceValue == -33) {
                // The server is asked again only when the earlier device check gave -32 or -33;
                // its fresh result decides: -32 unregistered, -33 disabled, any other negative a
                // generic failure, zero or above continues to login.
                IpDetails ip = MainWindow.kMainWindow.GetIpDetails();
                int nResult = APPMWebService.GetInstance().UpdateSoftVersion(MainWindow.kSoftVersion, RequestCachData.Instance.MacId, ip.ip, ip.addr, ip.networkName);
                if (nResult == -32) {
                    MainWindow.kPromptBox.LoginSetPromptText("设备未注册");
                    return;
                }
                else if (nResult == -33) {
                    MainWindow.kPromptBox.LoginSetPromptText("设备被禁用");
                    return;
                }
                else if (nResult < 0) {
                    MainWindow.kPromptBox.LoginSetPromptText("设备验证失败");
                    return;
                }
            }

            int nErrorCode = -1;
            //总部接口 登录
            RequestEntry.DrugStore loginDrugStore = null;
            PelveNo.Instance.WriteLog("Login 接口开始调用", PelveNoTypeEnum.Operation);
            // Zero means success; the nonzero codes mapped below get specific messages and any
            // other code a generic one.
            nErrorCode = APPMWebService.GetInstance().Login(LP_Accout.Text, LP_Password.Password, ref loginDrugStore);
            if (nErrorCode != 0) {
                PelveNo.Instance.WriteLog(string.Format("登录失败, errorCode:{0}", nErrorCode), PelveNoTypeEnum.Operation);

                if (nErrorCode == -6)
                    MainWindow.kPromptBox.LoginSetPromptText(string.Format("登录失败, 用户名或密码不正确"));
                else if (nErrorCode == -21)
                    MainWindow.kPromptBox.LoginSetPromptText(string.Format("登录失败, 用户被禁用"));
                else if (nErrorCode == -24)
                    MainWindow.kPromptBox.LoginSetPromptText(string.Format("登录失败, 药店被禁用"));
                else if (nErrorCode == -52)
                    MainWindow.kPromptBox.LoginSetPromptText(string.Format("登录失败, 设备和药店不匹配"));
                else
                    MainWindow.kPromptBox.LoginSetPromptText(string.Format("登录失败"));
            }
            else {
                PelveNo.Instance.WriteLog("Login 接口登录成功", PelveNoTypeEnum.Operation);
                MainWindow.kMainWindow.GetUrlInfo();
                DradaRio.Store.StoreInfoDmn.Instance.GetRemoteStoreERPConfig();
                // Login stops here when the monthly-bill request succeeded but its data did not;
                // the modal shows the store name, the MacId in brackets and PartFailReason, or a
                // default text when that is empty.
                if (DradaRio.Store.StoreInfoDmn.Instance.storeERPInfo.IsGetMonthlyBillSuccess &&
                    !DradaRio.Store.StoreInfoDmn.Instance.storeERPInfo.IsGetMonthlyBillDataSuccess) {
                    PelveNo.Instance.WriteLog("LoginPage LoginButton_Click()  IsGetMonthlyBillSuccess&&!IsGetMonthlyBillDataSuccess", PelveNoTypeEnum.Operation);
                    ModalPrompt?.Close();
                    ModalPrompt = new LORVETRO.UI.View.Views.Home.PromptWindow3();
                    string promptText = RequestCachData.Instance.storeName + "\n(" + RequestCachData.Instance.MacId + ")\n"
                                               + (string.IsNullOrEmpty(DradaRio.Store.StoreInfoDmn.Instance.PartFailReason) ? "套餐信息获取失败" : DradaRio.Store.StoreInfoDmn.Instance.PartFailReason)
                                               + ",请联系管理员。";
                    ModalPrompt.SetPromptText(promptText, false, "知道了", null, false);
                    // ShowDialog blocks until the prompt is dismissed, and the return keeps the
                    // user on the login page.
                    ModalPrompt.ShowDialog();
                    return;
                }
                else {
                    DradaRio.Store.StoreInfoDmn.Instance.GetStoreCostInfo();
                }

                // Defaults are applied first; LoadFunctionConfigFromServer returns 0 on success,
                // and any other value shows a prompt and ends the handler with the login page
                // still shown.
                MainWindow.kMainWindow.DefaultInitFunctionConfig();

                if (MainWindow.kMainWindow.LoadFunctionConfigFromServer() != 0) {
                    MainWindow.kPromptBox.SetPromptText("获取功能配置失败");
                }
                else {
                    //加载未提醒审核处方
                    UnauditedPrescriptionPromptDmn.Instance.GetStoreUnAuditRecipeCount(3,1);

                    // These jobs are only queued on kWorker, not run here, so login continues
                    // without waiting for them.
                    MainWindow.kWorker.Put(new QueueData(QueueDataType.UploadOperationRecord));
                    MainWindow.kWorker.Put(new QueueData(QueueDataType.GetStoreStatusInfo));

                    // User info is fetched only when the service reports it is needed; a failure
                    // sends a message with the "ShowExitProgramPrompt" token and stops the login
                    // flow.
                    if (DradaRio.Business.DravoVelRemoteBusinessDmn.Instance.isNeedGetUserInfo())
                    {
                        if (!DradaRio.Business.DravoVelRemoteBusinessDmn.Instance.GetUserInfo())
                        {
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("获取用户信息失败", "ShowExitProgramPrompt");
                            return;
                        }
                    }

                    if (Update.IsHaveLocalVersion()) {

                        //获取远程版本
                        RequestEntry.Version programVersion = null;
                        int nRet = Update.GetProgramRemoteVersion("7", 3, ref programVersion);
                        // A failed request or an empty compatibleVersion starts the retry timer
                        // but still lets login continue; the null-conditional covers a
                        // programVersion that was never filled.
                        if (nRet != 0 || string.IsNullOrEmpty(programVersion?.compatibleVersion)) {
                            MainWindow.StartCheckVersionTimerWhenGetVersionFailed();
                        }
                        else {
                            // A version below the compatible one starts the update and returns
                            // before any home view is created.
                            if (Update.isVersionTooLow(programVersion.compatibleVersion, MainWindow.kSoftVersion)) {
                                MainWindow.UpdateWhenStart(programVersion);
                                return;
                            }
                        }
                        // programVersion may still be null here when the remote fetch failed.
                        MainWindow.kWorker.Put(new QueueData(QueueDataType.CheckWindowSize, 0, programVersion));

                        //Create Pharmacy's View
                        MainWindow.kHomePage = LORVETRO.APP.IocFactory.ViewIocFactory.GetInstance("HomePage") as JalriNix.HomePage;
                        MainWindow.kConsultPage = LORVETRO.APP.IocFactory.ViewIocFactory.GetInstance("ConsultPage") as Home.ConsultPage;

                        MainWindow.MainFrame.Content = MainWindow.kHomePage;
                    }
                    else {
                        // Without a local version the home page is never shown and the update path
                        // runs instead.
                        MainWindow.UpdateWhenStart(null);
                    }
                }
            }

        }

        /// <summary>
        /// 限定时间内，图片点击5次程序将退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_LeftMouseButtonDown(object sender, MouseButtonEventArgs e) {
            // A click more than one second after imglastClickTime restarts the window and is not
            // counted. Example: clicks at 0.0 s (reset), then 0.1 to 0.6 s raise the count to 6,
            // and the sixth counted click opens the prompt; each further click within the window
            // shows it again, because the count is not cleared.
            if ((DateTime.Now - imglastClickTime).TotalSeconds > 1)//两次点击时间间隔，重新统计次数,
            {
                imglastClickTime = DateTime.Now;
                imgTimeSpanClickCount = 0;
                return;
            }

            imgTimeSpanClickCount++;
            if (imgTimeSpanClickCount > 5) {
                var res = MessageBox.Show("是否退出程序", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (res == MessageBoxResult.Yes) {
                    // The flag is set before Shutdown so it is already in place while shutdown
                    // handling runs; the password path below does not set it.
                    App.kIgonreShutdown = true;
                    Application.Current.Shutdown();
                }
            }
        }

        private void LP_Accout_MouseClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
				// The main window is taken off topmost so the input dialog can appear above it,
				// then put back on top unless the "IsTopmost" setting is "0"; the catch block
				// repeats that restore so a failure does not leave the window unpinned.
				Application.Current.MainWindow.Topmost = false;
                if (ai == null) ai = new AnswerInput();
                ai.TopMost = true;
                ai.InitViewParas("请输入账户", 0, "");
                // The text returned by the dialog replaces the field's content, including with an
                // empty string.
                LP_Accout.Text = ai.GetResultText();
				Application.Current.MainWindow.Topmost = true;
                if(AppFunctionConfigSetting.GetValue("IsTopmost").Equals("0")) Application.Current.MainWindow.Topmost = false;
            }
            catch (Exception ex)
            {
                // Failures are logged at Info level and not shown to the user.
                App.OSSLog.Info(ex.ToString());
				Application.Current.MainWindow.Topmost = true;
                if(AppFunctionConfigSetting.GetValue("IsTopmost").Equals("0")) Application.Current.MainWindow.Topmost = false;
            }
        }

        private void LP_Password_MouseClick(object sender, MouseButtonEventArgs e)
        {
			try
			{
				Application.Current.MainWindow.Topmost =  false;
				if (ai == null) ai = new AnswerInput();
				ai.TopMost = true;
				ai.InitViewParas("请输入密码", 0, "");
				// Same flow as the account field, writing the dialog result into the password box.
				LP_Password.Password = ai.GetResultText();
				Application.Current.MainWindow.Topmost = true;
                if(AppFunctionConfigSetting.GetValue("IsTopmost").Equals("0")) Application.Current.MainWindow.Topmost = false;
			}
			catch (Exception ex)
			{
				App.OSSLog.Info(ex.ToString());
				Application.Current.MainWindow.Topmost = true;
                if(AppFunctionConfigSetting.GetValue("IsTopmost").Equals("0")) Application.Current.MainWindow.Topmost = false;
			}
        }

        private void Shutdown_Click(object sender, MouseButtonEventArgs e)
        {
			try
			{
				Application.Current.MainWindow.Topmost = false;
				if (ai == null) ai = new AnswerInput();
				ai.TopMost = true;
				// The dialog is reused as a password gate for closing the program.
				ai.InitViewParas("请输入密码", 0,"");
				string m_answerResult = ai.GetResultText();
				Application.Current.MainWindow.Topmost = true;
                if(AppFunctionConfigSetting.GetValue("IsTopmost").Equals("0")) Application.Current.MainWindow.Topmost = false;
				// Shutdown happens only when the entered text equals the fixed literal; any other
				// input just restores the window state.
				if (m_answerResult.Equals("ft"))
					Application.Current.Shutdown();
			}
			catch (Exception ex)
			{
				App.OSSLog.Info(ex.ToString());
				Application.Current.MainWindow.Topmost = true;
                if(AppFunctionConfigSetting.GetValue("IsTopmost").Equals("0")) Application.Current.MainWindow.Topmost = false;
			}
        }


    }
}
