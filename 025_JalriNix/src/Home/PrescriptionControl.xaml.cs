/*
 * Runs one prescription-audit step on a kiosk page. StartAudit plays an optional spoken clip,
 * requests a WeChat QR code and binds the business to a user, then polls up to three times for the
 * prescription image URL and audit status. It then routes to the next step, to a local pharmacist,
 * or to a remote pharmacist found through a dispatcher login. Remote pharmacist events arrive
 * through ConsultSdkCallback, are handled on the UI thread, and end in DisplayCheckRecipeResult,
 * PharmacistLinkFailde or a video call. Static flags shared by all instances are cleared by
 * PageInit and EndAudit, and EndAudit sets waitBusiEndEvent so a pending retry wait wakes early.
 */
using LORVETRO.APP.IocFactory;
using BriviNex.Manager;
using BriviNex.VisualCall;
using SyreTia.DataDefine;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Device.VideoSdk;
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Prescription;
using DradaRio.Service;
using DradaRio.Store;
using DradaRio.SysPara;
using DradaRio.User;
using DradaRio.View;
using LORVETRO.Flow.FlowAssemble;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Common;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IConsultADPlay = JalriNix.Common.IConsultADPlay;

namespace JalriNix.Home
{
    /// <summary>
    /// PrescriptionControl.xaml 的交互逻辑
    /// </summary>
    public partial class PrescriptionControl : UserControl
    {
        /// <summary>
        /// Step node that supplies flow resources and receives OnNextRequest/OnReturnRequest; it is
        /// dereferenced without a null check, so it must be assigned before any flow-resource
        /// property is read.
        /// </summary>
        public StepNodeBase ParentControl { get; set; }

        /// <summary>
        ///  审方没有结果直接下一步
        ///  0否，1是
        /// </summary>
        public int IsPrescriptionOverNoWait
        {
            // Reads the flow resource as text: "1" gives 1, while a missing value or text that
            // int.TryParse rejects leaves ret at 0, so auto-advance stays off by default.
            get
            {
                int ret = 0;
                object val = ParentControl.GetFlowResource("IsPrescriptionOverNoWait");
                if (val != null)
                    int.TryParse(val.ToString(), out ret);
                return ret;
            }
        }

        /// <summary>
        /// Parsed the same way; it only matters when a failed audit is auto-continued, where 1
        /// moves to the next step and anything else returns to the home page.
        /// </summary>
        public int IsStartTaskOnNext
        {
            get
            {
                int ret = 0;
                object val = ParentControl.GetFlowResource("IsStartTaskOnNext");
                if (val != null)
                    int.TryParse(val.ToString(), out ret);
                return ret;
            }
        }

        /// <summary>
        /// Window handle for the local video picture passed to FTStartTalk; a missing resource or
        /// one that is not a boxed IntPtr makes the cast fail, which is swallowed, and IntPtr.Zero
        /// is returned.
        /// </summary>
        public IntPtr LocalView
        {
            get
            {
                IntPtr ret = IntPtr.Zero;
                try
                {
                    object val = ParentControl.GetFlowResource("LocalView");
                    if (val != null)
                        ret = (IntPtr)val;
                }
                catch
                {
                }
                return ret;
            }
        }

        /// <summary>
        /// Same lookup as LocalView, for the remote video picture; a failed cast again yields
        /// IntPtr.Zero.
        /// </summary>
        public IntPtr RemoteView
        {
            get
            {
                IntPtr ret = IntPtr.Zero;
                try
                {
                    object val = ParentControl.GetFlowResource("RemoteView");
                    if (val != null)
                        ret = (IntPtr)val;
                }
                catch
                {
                }
                return ret;
            }
        }
        /// <summary>
        /// Static so the static SendPrescriptionUrl can send it; it is written through out
        /// parameters by TryGetPrescriptionUrl and SwitchToRemoteCheck, and
        /// GetPrescriptionCheckingUrl resets it to empty on every query.
        /// </summary>
        private static string prescriptionUrl = string.Empty;
        /// <summary>
        /// Rejection reason from the most recent status query; localPharm_btn_Click appends it to
        /// the "not passed" prompt when it is not empty.
        /// </summary>
        private string reason;
        /// <summary>
        /// Pharmacist accounts (optionPharms) from the last status query; LoginDispacherServer
        /// passes them to CustomLogin.
        /// </summary>
        private string accounts = string.Empty;
        /// <summary>
        /// Account of the pharmacist who logged in through LocalCheckRecipeWindow; it is sent with
        /// SaveLocalPharmAudit.
        /// </summary>
        private string localPharmAccount = string.Empty;
        /// <summary>
        /// True after a successful phone binding; it disables and hides the take-away button until
        /// PageInit clears it.
        /// </summary>
        private bool isBind = false;
        /// <summary>
        /// Set once any audit result is known; it enables the take-away button and keeps
        /// CE_CONNECTION_CLOSED from showing a failure popup.
        /// </summary>
        private bool isHaveAuditResult = false;

        /// <summary>
        /// Static guard for BindWXIDToBusinessId; it becomes true only after a post answered with
        /// resultCode 0, so failed posts can be retried, and EndAudit clears it.
        /// </summary>
        private static bool IsHasBindExecuted = false;//是否以执行绑定操作
        /// <summary>
        /// Set by StartAudit and cleared by EndAudit; BindWXIDToBusinessId does nothing unless it
        /// is true.
        /// </summary>
        private static bool IsStartAudit = false;//是否开始了审方分页

        /// <summary>
        /// Starts unsignalled; StartAudit waits on it for up to 5 seconds between URL attempts, and
        /// EndAudit's Set wakes that wait at once. Being auto-reset, a Set with no waiter stays
        /// signalled until the next WaitOne takes it.
        /// </summary>
        public AutoResetEvent waitBusiEndEvent = new AutoResetEvent(false);

        /// <summary>
        /// 视频接口
        /// </summary>
        public IOutConsultInterface ConsultController;

        /// <summary>
        /// Static business flag: StartAudit sets it, EndConsult and PageInit clear it, and
        /// StartAudit and LoginDispacherServer check it between stages so they stop once the
        /// business has ended.
        /// </summary>
        public static bool InInsuranceBusi = false;//医保业务
        /// <summary>
        /// Becomes true on CE_INSURANCE_ZYREG_OK; the disconnect branches of
        /// HandleConsultSdkCallback act only while it is true, and EndAudit ends the recipe check
        /// when it is set.
        /// </summary>
        public static bool InRecipeCheck;
        /// <summary>
        /// Static fallback user id for binding, used when UserInfoDmn's openId is empty; EndAudit
        /// resets it to an empty string.
        /// </summary>
        public static string OpenId { get; set; }


        /// <summary>
        /// Lock object shared by PharmacistLinkFailde and PopupHiden around the user-hidden popup
        /// flag.
        /// </summary>
        private static object SyncRoot = new object();

        //视频播屏控制
        public IConsultADPlay ConsultADPlay { get { return ConsultADPlayMananger.Instance.ConsultADPlayer; } }
        /// <summary>
        /// Forwards to the ConsultADPlayMananger singleton; when true, CE_START_VIDEO stops the ad
        /// video before the call starts.
        /// </summary>
        public bool IsADPlay { get { return ConsultADPlayMananger.Instance.IsADPlay; } set { ConsultADPlayMananger.Instance.IsADPlay = value; } }

        /// <summary>
        /// Plays huashu.m4a; while it plays the ad video volume is 0, and either end event sets it
        /// back to 50.
        /// </summary>
        System.Windows.Media.MediaPlayer player;
        /// <summary>
        /// The player and its two handlers are created once per control and reused by every audit;
        /// EndAudit closes the player on the UI thread.
        /// </summary>
        public PrescriptionControl()
        {
            InitializeComponent();
            player = new System.Windows.Media.MediaPlayer();
            player.MediaEnded += Player_MediaEnded;
            player.MediaFailed += Player_MediaFailed;
        }
        /// <summary>
        /// Restores the ad volume to 50 even when the clip cannot be played, so the ad is not left
        /// muted.
        /// </summary>
        private void Player_MediaFailed(object sender, System.Windows.Media.ExceptionEventArgs e)
        {
            ConsultADPlayMananger.Instance.VideoPlayVolume = 50;
        }
        /// <summary>
        /// Normal end of the spoken clip; puts the ad volume back to the level used after a
        /// failure.
        /// </summary>
        private void Player_MediaEnded(object sender, EventArgs e)
        {
            ConsultADPlayMananger.Instance.VideoPlayVolume = 50;
        }
        /// <summary>
        /// 向药剂师请求审方
        /// </summary>
        public void StartAudit()
        {
            // Blocks on HTTP calls and on up to three 5-second waits (up to 15 seconds when no URL
            // ever arrives), and queues every UI change through Dispatcher.BeginInvoke, so it runs
            // off the UI thread.
            IsStartAudit = true;
            PelveNo.Instance.WriteLog("开始审方");
            // Removing the handler and the "StartTalk" registration before adding them again
            // leaves exactly one subscription when StartAudit is called more than once.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
            Messenger.Default.Unregister<string>(this, "StartTalk");
            Messenger.Default.Register<string>(this, "StartTalk", StartTalk);

            /////////////////只有挪动医保的处方流会进入请求药剂师审方的代码块///////////////////

            InInsuranceBusi = true;
            if (InInsuranceBusi == false)
            {
                PelveNo.Instance.WriteLog("huashu play 审方业务已经结束！");
                return;
            }

            //视频播放播报话术
            string huashuUrl = AppDomain.CurrentDomain.BaseDirectory + "huashu.m4a";
            if (System.IO.File.Exists(huashuUrl))
            {
                // The player was created on the UI thread, so opening and playing it are queued to
                // the dispatcher; the ad volume is muted just before Play.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        player.Open(new Uri(huashuUrl));
                        ConsultADPlayMananger.Instance.VideoPlayVolume = 0;
                        player.Play();
                    }
                    catch
                    {
                        PelveNo.Instance.WriteLog("话术音频播放异常");
                    }
                }));
            }
            else
            {
                PelveNo.Instance.WriteLog("没有话术音频");
            }

            //先获取二维码
            try
            {
                // Each stage checks InInsuranceBusi again so that an EndConsult from another
                // thread stops the sequence between network calls.
                if (InInsuranceBusi == false)
                {
                    PelveNo.Instance.WriteLog("GetWXqrCodeImage 审方业务已经结束！");
                    return;
                }

                // Exceptions from the QR request are logged and the flow goes on to binding.
                GetWXqrCodeImage();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("PrescriptionControl  GetWXqrCodeImage 异常：" + ex.Message);
            }

            PelveNo.Instance.WriteLog("PrescriptionControl 获取处方带走二维码成功！");

            //二维码后，绑定ID
            try
            {
                if (InInsuranceBusi == false)
                {
                    PelveNo.Instance.WriteLog("BindWXIDToBusinessId 审方业务已经结束！");
                    return;
                }
                // Posts the current drug list as the body of the binding request; exceptions are
                // logged and do not stop the audit.
                BindWXIDToBusinessId(PrescriptionData.Instance.Drugs);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("PrescriptionControl  BindWXIDToBusinessId 异常：" + ex.Message);
            }
            PelveNo.Instance.WriteLog("PrescriptionControl 绑定微信ID成功！");


            // With no drugs there is nothing to audit, so the method returns before polling for
            // the URL.
            if (PrescriptionData.Instance.Drugs.Count <= 0)
            {
                PelveNo.Instance.WriteLog("没有药品");
                return;
            }

            // Loop of at most three attempts. Example: the URL is empty on attempts one and two
            // and filled on three, so the loop waits 5 seconds twice and then breaks. Statuses 100
            // and 200 end the method at once whatever the URL is.
            int isSearchPicUrlSuccess = -1;
            for (var i = 0; i < 3; ++i)
            {
                isSearchPicUrlSuccess = TryGetPrescriptionUrl();

                PelveNo.Instance.WriteLog($"PrescriptionControl.xaml.cs TryGetPrescriptionUrl()=={isSearchPicUrlSuccess}");
                // Status 100: the patient data rules out an audit, so a prompt says the
                // prescription is only a drug recommendation, and preview is still allowed when a
                // URL came back.
                if (isSearchPicUrlSuccess == 100)
                {
                    //患者数据受审方限制；不能审方
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var pw = new PromptWindow();
                        pw.SetPromptText("该患者信息不符合审方标准\n处方无效，仅为药品推荐");
                        pw.Show();
                    }));

                    PelveNo.Instance.WriteLog("患者数据受审方限制；不能审方");

                    if (!string.IsNullOrEmpty(prescriptionUrl))
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            previewBtn.IsEnabled = true;
                        }));
                    }
                    return;
                }
                // Status 200: the prescription has no drugs; PharmacistLinkFailde shows the retry
                // popup with that message.
                if (isSearchPicUrlSuccess == 200)
                {
                    PharmacistLinkFailde("处方没有药品");
                    return;
                }

                // Statuses 0, 1 and 2 with an empty URL, and negative error codes, all land here
                // and wait before the next attempt.
                if (string.IsNullOrEmpty(prescriptionUrl))
                {
                    if (i > 0)
                        PelveNo.Instance.WriteLog($"获取处方地址失败，进行第{i}次重试获取！");
                    // Returns after 5 seconds or as soon as EndAudit sets the event; the flag
                    // check right after is what makes an early wake end the audit.
                    waitBusiEndEvent.WaitOne(5 * 1000);
                    if (InInsuranceBusi == false)
                    {
                        PelveNo.Instance.WriteLog($"TryGetPrescriptionUrl {(i + 1)} 审方业务已经结束！");
                        return;
                    }
                }
                else
                {
                    break;
                }
            }

            // Checked once more after the loop, because the last wait may have been ended by
            // EndAudit.
            if (InInsuranceBusi == false)
            {
                PelveNo.Instance.WriteLog("TryGetPrescriptionUrl end 审方业务已经结束！");
                return;
            }

            // All three attempts left the URL empty: the failure is shown and no pharmacist is
            // requested.
            if (string.IsNullOrEmpty(prescriptionUrl))
            {
                PelveNo.Instance.WriteLog("获取处方地址失败！");
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PromptWindow2.Instance.SetPromptText("获取处方地址失败！");
                }));
                return;
            }
            PelveNo.Instance.WriteLog("PrescriptionControl 获取处方地址成功！");
            // The preview button is enabled only once a prescription URL is known.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                previewBtn.IsEnabled = true;
            }));

            // Routing order: kDisableElectPrescription 1 calls PharDoNext(99) on the UI thread;
            // otherwise audit type 1 moves straight to the next step; otherwise kLocalPharmCheck 1
            // offers the local pharmacist; otherwise the remote search starts.
            if (MainWindow.kDisableElectPrescription == 1)//不能电子审方
            {
                //不能审方
                PelveNo.Instance.WriteLog("kDisableElectPrescription 等于1；不能审方");
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ConsultBussinessControl.Instance.PharDoNext(99);
                }));
            }
            else if (SystemParasContainer.Instance["kPrescriptionAuditType"] == 1)
            {
                //跳出下一步
                ParentControl.OnNextRequest();
            }
            else if (MainWindow.kLocalPharmCheck == 1)/// 驻店药师
            {
                // State 1 hides the pharmacist name and shows the local-pharmacist button, which
                // leads to localPharm_btn_Click.
                PharmStatus(1);
                PelveNo.Instance.WriteLog("后台配置为本地药师审方 ！");
            }
            else
            {
                // Remote path: shows the pharmacist name area and the "searching" popup, then logs
                // in to the dispatcher on a worker task.
                PharmStatus(0);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PromptText.Text = "正在查找药师";
                    IsPromptGridPoput = true;
                }));

                // Started with Task.Factory.StartNew because CustomLogin is called on a worker
                // thread.
                Task.Factory.StartNew(LoginDispacherServer);
            }
        }

        /// <summary>
        /// 获取处方地址的单步操作。实际代码中StartAudit会重试操作本方法3次
        /// </summary>
        /// <returns>
        /// -1 = 获取处方地址异常
        /// 0 = 没有药剂师审核
        /// 1 = 处方已通过
        /// 2 = 处方没有通过
        /// 100 = 不能审方，药品由医生开具
        /// 200 = 没有药品信息
        /// </returns>
        private int TryGetPrescriptionUrl()
        {
            // Writes the static prescriptionUrl and the accounts and reason fields through out
            // parameters; any exception becomes -1. GetPrescriptionCheckingUrl can also return -2
            // for a null response, which callers handle like any other negative value.
            try
            {
                return GetPrescriptionCheckingUrl(out prescriptionUrl, out accounts, out reason);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("获取处方地址异常:" + ex.Message + "！" + ex.InnerException?.Message);
                return -1;
            }
        }
        /// <summary>
        /// Clears OpenId, the bind guard and IsStartAudit so the next audit can bind again.
        /// </summary>
        public void EndAudit()
        {
            OpenId = "";
            IsHasBindExecuted = false;//重置绑定成功提交业务状态
            IsStartAudit = false;

            // EndConsult clears InInsuranceBusi before the event is set, so a retry loop woken by
            // Set sees the business as ended and returns.
            if (InInsuranceBusi)
            {
                EndConsult();
            }

            waitBusiEndEvent.Set();

            // The remote check is ended here only when a session was registered; the flag is
            // cleared first so the disconnect branches of the callback do nothing further.
            if (InRecipeCheck)
            {
                InRecipeCheck = false;
                EndCheckRecipe();
            }

            // Unsubscribing stops later SDK events and "StartTalk" messages from reaching this
            // control.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            Messenger.Default.Unregister<string>(this, "StartTalk");

            // Collapsing the button and closing the player touch UI objects, so they are queued to
            // the dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                takeAwayPrescription_btn.Visibility = Visibility.Collapsed;
                player?.Close();
            }));

            // Runs whatever the flags are, so the SDK task and login are ended even when no recipe
            // check was registered.
            EndCheckRecipe();

        }

        #region 处方必拿用
        /// <summary>
        /// Posts the drug list to the WeChat official service to tie the business id to a user; it
        /// runs only while an audit is active and no successful bind has happened in it.
        /// </summary>
        public static void BindWXIDToBusinessId(ObservableCollection<Drug> drugs)
        {
            //必须是审方中/或者已经审方了 且未绑定
            if ((IsStartAudit && IsHasBindExecuted == false))
            {
                // Stops early when DayMonthNum is non-zero, the user is not valid, and neither
                // OpenId nor UserInfoDmn's openId holds an id.
                if (UserInfoDmn.Instance.DayMonthNum != 0 && UserInfoDmn.Instance.IsValid == false && string.IsNullOrEmpty(OpenId) && UserInfoDmn.Instance.openId == "")
                {
                    PelveNo.Instance.WriteLog("UserNotes3.DayMonthNum != 0&& UserInfoDmn.Instance.IsValid==false");
                    return;
                }

                // The service URL comes from the trade service configuration first and then from
                // the WCOAServer setting; with neither, the stored openId is cleared and nothing
                // is posted.
                ITradeServerConfig svrCfg = TradeIocFactory.GetTradeServiceInstance() as ITradeServerConfig;

                string url = svrCfg.GetTradeServiceUrl("WeChatOfficialService");
                if (string.IsNullOrEmpty(url))
                    url = AppConfigSetting.GetValue("WCOAServer"); ;
                if (string.IsNullOrEmpty(url))
                {
                    UserInfoDmn.Instance.openId = "";
                    PelveNo.Instance.WriteLog("获取公众号服务地址失败");
                    return;
                }

                // Endpoint choice: old login mode without OpenId uses saveBusiInfo with
                // UserInfoDmn's openId; login channel 1 uses saveBusiInfoByFtId with ftId;
                // otherwise UserInfoDmn's openId comes first, then the static OpenId, and with
                // neither no bind is made.
                if (!ParasConditionContainer.Instance.IsNewUserLoginMode && string.IsNullOrEmpty(OpenId))
                {
                    url += $"WeChatOfficialService/consult/saveBusiInfo.action?busiId={PrescriptionData.Instance.TaskLongId}&openId={UserInfoDmn.Instance.openId}";
                    PelveNo.Instance.WriteLog($"非合规业务流程,busiId={PrescriptionData.Instance.TaskLongId},openId={UserInfoDmn.Instance.openId}");
                }
                else
                {
                    if (UserInfoDmn.Instance.LoginChannel == 1)
                    {
                        PelveNo.Instance.WriteLog($"合规业务流程, 扫码登记方式，saveBusiInfoByFtId 绑定业务到登录扫码微信号 用户ID(ftId):{UserInfoDmn.Instance.ftId}");
                        url = url + $"WeChatOfficialService/consult/saveBusiInfoByFtId.action?busiId={PrescriptionData.Instance.TaskLongId}&ftId={UserInfoDmn.Instance.ftId}";
                    }
                    else
                    {
                        //绑定业务到手机号 
                        if (!string.IsNullOrEmpty(UserInfoDmn.Instance.openId))
                        {
                            PelveNo.Instance.WriteLog($"合规业务流程, 手机验证码登记方式， saveBusiInfo 绑定业务到扫码微信号,用户ID(OpenId):{UserInfoDmn.Instance.openId}");
                            url = url + $"WeChatOfficialService/consult/saveBusiInfo.action?busiId={PrescriptionData.Instance.TaskLongId}&openId={UserInfoDmn.Instance.openId}";
                        }
                        else if (!string.IsNullOrEmpty(OpenId))
                        {
                            //绑定业务到扫码微信号
                            PelveNo.Instance.WriteLog($"慢病复诊 再次咨询，saveBusiInfoByFtId 绑定业务到登录扫码微信号 用户ID(ftId):{OpenId}");
                            url = url + $"WeChatOfficialService/consult/saveBusiInfo.action?busiId={PrescriptionData.Instance.TaskLongId}&openId={OpenId}";
                        }
                        else
                            return;
                    }
                }

                //当前登录经办人是实名登录 & 绑定的url中没有追加记录登录患者生日
                if (StoreInfoDmn.Instance.IsRealNameRegister() && !url.Contains("&birthday="))
                {
                    string birthDay = null;
                    if (IDCardNoHelper.IsCorrectFormat(UserInfoDmn.Instance.IDCardNo))
                    {
                        // Year, month and day from the ID card number are joined with hyphens; if
                        // DateTimeHelper.CheckFormat rejects the result, birthDay becomes null,
                        // and appending null adds just "&birthday=".
                        birthDay = IDCardNoHelper.GetYearOfBirth(UserInfoDmn.Instance.IDCardNo) + "-" + IDCardNoHelper.GetMonthOfBirth(UserInfoDmn.Instance.IDCardNo) + "-" + IDCardNoHelper.GetDateOfBirth(UserInfoDmn.Instance.IDCardNo);
                        if (!DateTimeHelper.CheckFormat(birthDay)) birthDay = null;
                    }

                    url += ("&birthday=" + birthDay);
                }

                //向公众号绑定parasDispatcherServerId
                Result<object> result = null;
                // The post waits up to 60000 ms; result stays null when nothing usable comes back,
                // and only a resultCode that converts to 0 marks the bind as done.
                HttpWebService webSevie = new HttpWebService();
                webSevie.PostHttpData<ObservableCollection<Drug>, Result<object>>(url, drugs, ref result, 60000);
                if (result == null)
                    PelveNo.Instance.WriteLog("绑定微信业务失败result==null");
                else if (Convert.ToInt32(result.resultCode) != 0)
                    PelveNo.Instance.WriteLog("绑定微信业务失败" + result.resultCode);
                else
                    IsHasBindExecuted = true;
                // UserInfoDmn's openId is cleared after every attempt, successful or not, so a
                // later call falls back to the static OpenId or returns without binding.
                UserInfoDmn.Instance.openId = "";
            }
            else
            {
                PelveNo.Instance.WriteLog("绑定处方  IsBindExecuted==true");
            }
        }




        /// <summary>
        /// 处方带走用，请求公众号获取推药处方url
        /// </summary>
        private void GetWXqrCodeImage()
        {
            // Takes the server only from the WCOAServer setting; without it the QR request is
            // skipped and only a log line is written.
            string url = AppConfigSetting.GetValue("WCOAServer");
            if (string.IsNullOrEmpty(url))
            {
                PelveNo.Instance.WriteLog("获取公众号服务地址失败");
                return;
            }

            string store = AppConfigSetting.GetValue("storeID");//本地配置，目前获取的门店ID，都是一样的
            // A MAC that fails the format check becomes null, which the interpolated URL renders
            // as an empty "mac=" value.
            var macId = MACHelper.IsCorrectFormat(RequestCachData.Instance.MacId) ? RequestCachData.Instance.MacId : null;

            // Uses TaskId here, while binding and the status query use TaskLongId; type and source
            // are fixed query values.
            url += $"WeChatOfficialService/consult/ctrateQRCode?type=0&busiId={PrescriptionData.Instance.TaskId}&storeId={store}&source=4&mac={macId}";

            HttpWebService webSevie = new HttpWebService();

            var result = new Result<WCOAResult>();
            // A reply without a URL leaves the existing QR image unchanged; otherwise a 120 by 120
            // code is built on the UI thread and stored in PrescriptionData.
            if (webSevie.GetHttpData(url, ref result))
            {
                if (result == null || result.result == null || string.IsNullOrEmpty(result.result.Url))
                    return;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PrescriptionData.Instance.QrCode = JalriNix.Common.QrcodeHelper.CreateQrCode(result.result.Url, 120, 120);
                }));
            }
            else
            {
                PelveNo.Instance.WriteLog("处方审核，获取二维码地址失败");
            }
        }

        #endregion

        /// <summary>
        /// 获取推药处方，同时判断药剂师审核状态
        /// </summary>
        /// <param name="url">药剂师审核状态为1或2时，该值为处方单图片地址</param>
        /// <returns> 0 = 没有药剂师审核
        /// 1 = 处方已通过
        /// 2 = 处方没有通过
        /// 200 = 没有药品信息  
        /// 100 = 不能审方，药品由医生开具</returns>
        private int GetPrescriptionCheckingUrl(out string url, out string accounts, out string reason)
        {
            // The out values are set first so they are defined on every return path, including the
            // error returns.
            accounts = url = string.Empty;


            SearchPicRsp rsp = null;
            reason = null;
            // PcSearchPicUrl returns non-zero on failure, which becomes -1; a null response
            // becomes -2; otherwise rsp.status is returned unchanged as the audit status.
            var err = DradaRio.Service.APPMWebService.Instance.PcSearchPicUrl(PrescriptionData.Instance.TaskLongId, ref rsp, ConsultBusinessDmn.Instance.code);

            if (err != 0)
            {
                PelveNo.Instance.WriteLog($"获取推药处方单失败, errorCode:{err}");
                return -1;
            }
            if (rsp != null)
            {
                accounts = rsp.optionPharms;
                url = rsp.url;
                reason = rsp.reason;
                // zycf true sets DrugType to 1, false sets it to 0.
                PrescriptionData.Instance.DrugType = rsp.zycf ? 1 : 0;
                PelveNo.Instance.WriteLog($"获取推药处方单, url:{url}, accounts={accounts},rsp.status{rsp.status},IsChinesePresType {rsp.zycf}");
                return rsp.status;
            }
            else
            {
                PelveNo.Instance.WriteLog("获取推药处方单失败,rsp==null");
                return -2;
            }
        }

        private void LoginDispacherServer()
        {
            //CustomLogin方法，请在工作线程进行调用
            string dsip = AppConfigSetting.GetValue("NewDispatcherServerIP");
            // int.Parse throws when the port setting is missing or not numeric; the exception
            // stays inside the task started by StartNew.
            int dsport = int.Parse(AppConfigSetting.GetValue("NewDispatcherServerPort"));
            string storename = AppConfigSetting.GetValue("storeName");
            int proType = 7;

            if (InInsuranceBusi == false)
            {
                PelveNo.Instance.WriteLog("LoginDispacherServer 审方业务已经结束！");
                return;
            }

            
            // RegionId is replaced by a one-item list holding MainWindow.KRegionId before the
            // region JSON string is built.
            StoreInfoDmn.Instance.RegionId = new List<string>();
            StoreInfoDmn.Instance.RegionId.Add(MainWindow.KRegionId);
            string regionIds = BusinessDealMng.Instance.GetJsonStr(EntryType.NONE);

            // Sends the pharmacist accounts from the status query and TaskLongId narrowed to int
            // by an explicit cast; a return of -1 shows the retry popup on the UI thread.
            if (ConsultSdk.CustomLogin(dsip, dsport, storename, RequestCachData.Instance.MacId, AppConfigSetting.GetValue("storeID"), proType,
                        accounts, 0, 1, (int)PrescriptionData.Instance.TaskLongId, regionIds, RequestCachData.Instance.flavor, ZenlaviaConsultSdk.callback, IntPtr.Zero) == -1)
            {
                PelveNo.Instance.WriteLog("登录调度失败");
                this.Dispatcher.BeginInvoke(new Action(() =>
                    PharmacistLinkFailde("登录后台服务失败")), System.Windows.Threading.DispatcherPriority.Normal);
            }

            PelveNo.Instance.WriteLog("请求审方 CustomLogin 调用成功");
        }

        #region 驻店药师
        /// <summary>
        /// Looks up pharmacists for this business; with a non-empty list it opens
        /// LocalCheckRecipeWindow, and the local login or a switch to remote check continues the
        /// flow through callbacks.
        /// </summary>
        private void LocalPharmCheckPrescription()
        {
            //驻店药师审方
            List<LocalPharm> list = new List<LocalPharm>();
            var ret = DradaRio.Service.APPMWebService.Instance.GetLocalPharm(PrescriptionData.Instance.TaskLongId, ref list, ConsultBusinessDmn.Instance.code);
            if (ret == 0 && list != null && list.Count > 0)
            {
                //获取驻店药师成功
                LocalCheckRecipeWindow lcrw = new LocalCheckRecipeWindow();
                list.ForEach(p => lcrw.LocalPharmList.Add(p));
                // After a local pharmacist logs in, the name and account are stored, the window is
                // closed if it is shown modally (errors are ignored), and the result dialog opens.
                lcrw.LocalPharmLoginSuccessCallback += (LocalPharm l) =>
                {
                    PrescriptionData.Instance.Pharmacist = l.fullName;
                    localPharmAccount = l.account;
                    try
                    {
                        if (WindowHelper.IsModal(lcrw))
                            lcrw.Close();
                    }
                    catch (Exception ex)
                    {
                        string str = ex.Message;
                    }
                    localPharmChooseResult();
                };
                // The window's remote option falls back to SwitchToRemoteCheck, the same path as
                // the retry button.
                lcrw.RemoteCheckCallback += SwitchToRemoteCheck;
                lcrw.Show();

            }
            else
            {
                // -36 means no resident pharmacist is set up for the store and -63 means none
                // matches the prescription type; other error codes only write a log line.
                if (ret == -36)
                {

                    MainWindow.kPromptBox.SetPromptText("该药店没有配置驻店药师");
                    return;
                }
                if (ret == -63)
                {
                    MainWindow.kPromptBox.SetPromptText("没有对应处方类型的药剂师");
                    return;
                }
            }
            PelveNo.Instance.WriteLog($"获取驻店药师，rtv=={ret}");
        }
        private void SwitchToRemoteCheck()
        {
            /*1、 当前处方单未被药剂师审核(返回0):继续请求服务器,请求成功会返回url为处方单地址;
2、 当前处方单审核通过(返回1):请求服务器直至返回url,请求成功返回url;
3、 当前处方单审核未通过(返回2):请求服务器直至返回url,请求成功返回url.
若申请失败,返回其他，具体解析见字段说明. */

            //请求连接服务器，获取处方审核地址
            string reason;
            // Queries the status once, without retries, writing the shared URL, accounts and
            // reason.
            int Chackistatus = GetPrescriptionCheckingUrl(out prescriptionUrl, out accounts, out reason);

            if (!string.IsNullOrEmpty(prescriptionUrl))
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    previewBtn.IsEnabled = true;
                }));

            string str = "已有审方结果:";
            // Status 1 shows the pass result; the extra prompt is skipped when auto-advance is on,
            // because DisplayCheckRecipeResult has already moved to the next step.
            if (Chackistatus == 1)
            {
                DisplayCheckRecipeResult(true);
                str += "审核通过!";
                if (!(IsPrescriptionOverNoWait == 1))
                    PromptWindow2.Instance.SetPromptText(str);
            }
            else if (Chackistatus == 2)
            {
                // Status 2 adds the reason after "原因:" on a new line when the server gave one.
                if (string.IsNullOrEmpty(reason))
                    str += "审核不通过!";
                else
                    str += "审核不通过.\n原因:" + reason;
                DisplayCheckRecipeResult(false, str);
            }
            else if (Chackistatus == 0)
            {
                // Status 0 has no result yet, so the remote search starts exactly as at the end of
                // StartAudit.
                PharmStatus(0);
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        PromptText.Text = "正在查找药师";
                        IsPromptGridPoput = true;
                    }));
                Task.Factory.StartNew(LoginDispacherServer);
            }
            else if (Chackistatus == 200)
            {
                // The popup properties set IsOpen on UI elements directly, so this branch and the
                // next need the UI thread, as in ReCheckBtn_Click.
                IsPromptGridPoput = false;
                IsAuditAgainGridPoput = false;
                str += "处方没有药品,不能审方!";
                PromptWindow2.Instance.SetPromptText(str);
            }
            else if (Chackistatus == 100)
            {
                IsPromptGridPoput = false;
                IsAuditAgainGridPoput = false;
                str += "处方数据受限,不能审方!";
                PromptWindow2.Instance.SetPromptText(str);
            }
            else
            {
                // Negative codes and any unlisted status come here and open the retry popup.
                PharmacistLinkFailde("处方状态异常");
                PelveNo.Instance.WriteLog("PrescriptionControl.xaml SwitchToRemoteCheck 处方状态异常");
            }
        }
        #endregion

        /// <summary>
        /// 审核结果显示
        /// </summary>
        /// <param name="result">true 通过, false 未通过</param>
        /// <param name="reason"></param>
        public void DisplayCheckRecipeResult(bool result, string reason = "")
        {
            // The flag is set before the queued button refresh runs, so the take-away button sees
            // that a result exists; it also keeps a later CE_CONNECTION_CLOSED from reporting a
            // failure.
            isHaveAuditResult = true;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsAuditAwaitGridPoput = false;//审方结果需要时请求药师审方弹窗消失
            }));

            IsPrescriptionTakeAwayBtnAvailable();

            PelveNo.Instance.WriteLog($"审方结果 {result}");
            if (result)
            {
                // AuditStatus 1 means passed and 2 means not passed; localPharmChooseResult uses
                // the same values.
                PrescriptionData.Instance.AuditStatus = 1;

                if (IsPrescriptionOverNoWait == 1)
                {
                    PelveNo.Instance.WriteLog("IsPrescriptionOverNoWait == 1");
                    PharmStatus(0);
                    // Set directly without the dispatcher, so this must run on the UI thread, as
                    // it does from HandleConsultSdkCallback.
                    takeAwayPrescription_btn.Visibility = Visibility.Hidden;
                    ParentControl.OnNextRequest();
                }
            }
            else
            {
                PrescriptionData.Instance.AuditStatus = 2;

                // The failure reason is always shown in a modal prompt before any automatic
                // navigation.
                PromptWindow4.Modalinstance3.SetPromptText(reason, isBtnShow: true, btnText: "确定");

                if (IsPrescriptionOverNoWait == 1)
                {
                    PelveNo.Instance.WriteLog("IsPrescriptionOverNoWait == 1");
                    // With auto-advance on, a rejected prescription moves on only when
                    // IsStartTaskOnNext is 1; otherwise it returns to the home page.
                    if (IsStartTaskOnNext == 1)
                    {
                        ParentControl.OnNextRequest();
                    }
                    else
                    {
                        ParentControl.OnReturnRequest();//退回到主页
                    }
                }

            }
        }


        #region 页面以及审方方法

        /// <summary>
        /// 向可视问诊工具发送处方单地址
        /// </summary>
        public static void SendPrescriptionUrl()
        {
            // Sends the shared prescriptionUrl, which is empty when no URL has been obtained; the
            // SDK return value is only logged.
            int ret = ConsultSdk.CustomSendFileParam(prescriptionUrl);
            PelveNo.Instance.WriteLog($"SendPrescriptionUrl , {ret}");
        }
        /// <summary>
        /// Only clears the business flag; the checks in StartAudit and LoginDispacherServer act on
        /// it.
        /// </summary>
        public static void EndConsult()
        {
            PelveNo.Instance.WriteLog("审方 EndConsult");
            InInsuranceBusi = false;
        }


        /// <summary>
        /// Ends the video call first, skipped when no controller was created, then ends the SDK
        /// task and logs out; EndAudit and several callback branches call it.
        /// </summary>
        public void EndCheckRecipe()
        {
            PelveNo.Instance.WriteLog("审方 EndCheckRecipe");
            this.ConsultController?.FTEndTalk();
            this.ConsultController?.FTLeaveChannel();
            ConsultSdk.CustomEndTask();
            ConsultSdk.CustomLogout();
        }

        /// <summary>
        /// 可视平台回调方法
        /// </summary>
        public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // SDK callbacks may come on any thread, so handling is queued to the dispatcher and
            // the handler can touch controls directly.
            this.Dispatcher.BeginInvoke(new Action(() => HandleConsultSdkCallback(callbackData)));
        }
        private void HandleConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // Events are ignored unless the current consult type is the pharmacist type.
            if (ConsultBusinessDmn.Instance.ConsultType != ValmeViaType.Phar)
            {
                PelveNo.Instance.WriteLog("PrescriptionControl.xaml.cs  ConsultBusinessDmn.Instance.ConsultType != ValmeViaType.Phar");
                return;
            }
            if (callbackData != null)
            {
                if (callbackData.PEvent != PharmacistEvent.CE_RECV) PelveNo.Instance.WriteLog($"PrescriptionControl.xaml.cs  callbackData.PEvent=={callbackData.PEvent},int_val={callbackData.int_val}");
            }
            else
            {
                PelveNo.Instance.WriteLog("PrescriptionControl.xaml.cs  callbackData==null");
            }

            // CE_INSURANCE_ZYREG_OK marks the session active; the close, disconnect and exception
            // branches below act only while it is set.
            if (callbackData.PEvent == PharmacistEvent.CE_INSURANCE_ZYREG_OK)
            {
                InRecipeCheck = true;
            }
            else if (callbackData.PEvent == PharmacistEvent.CE_NOT_FIND_SUITABLE)//执业药师不在线
            {
                PelveNo.Instance.WriteLog("执业药师不在线");
                this.EndCheckRecipe();
                InRecipeCheck = false;
                this.PharmacistLinkFailde("执业药师不在线");
            }
            else if (callbackData.PEvent == PharmacistEvent.CE_CONNECTION_CLOSED)
            {
                // A closed connection counts as a failure only when no audit result has arrived,
                // so a close after the result shows nothing.
                if (InRecipeCheck)
                {
                    InRecipeCheck = false;
                    this.EndCheckRecipe();
                    if (isHaveAuditResult == false)
                    {
                        this.PharmacistLinkFailde("与服务的连接已断开");
                    }
                }



            }
            else if (callbackData.PEvent == PharmacistEvent.CE_PEER_DISCONNECT)
            {
                if (InRecipeCheck)
                {
                    InRecipeCheck = false;
                    PelveNo.Instance.WriteLog("对方已掉线");
                    EndCheckRecipe();
                    this.PharmacistLinkFailde("对方已掉线");
                }
            }
            else if (callbackData.PEvent == PharmacistEvent.CE_EXCEPTION)
            {
                if (InRecipeCheck)
                {
                    PelveNo.Instance.WriteLog("与服务的连接已断开");
                    InRecipeCheck = false;
                    EndCheckRecipe();
                    this.PharmacistLinkFailde("与服务的连接已断开");
                }
            }
            else if (callbackData.PEvent == PharmacistEvent.CE_PHARM_LOGOUT)
            {
                // The pharmacist logging out always ends the session and reports the failure, like
                // CE_NOT_FIND_SUITABLE.
                PelveNo.Instance.WriteLog("执业药师离开");
                EndCheckRecipe();
                InRecipeCheck = false;
                this.PharmacistLinkFailde("执业药师离开");
            }
            else if (callbackData.PEvent == PharmacistEvent.CE_CUSTOM_MSG)
            {
                // The JSON is read as FTDoctorRsp<string>; cmdType 1 creates the video controller
                // for videoType and joins channelId under the id storeID + "-" + MacId (for
                // example "S1-AA"), then sends "ShowVideoArea". Parse errors are only logged.
                if (!string.IsNullOrEmpty(callbackData?.json_val))
                {
                    try
                    {
                        var req = JsonDeal.JsonToObject<FTDoctorRsp<string>>(callbackData.json_val);
                        if (req != null)
                        {
                            PelveNo.Instance.WriteLog($"PrescriptionControl.xaml.cs  PharmacistEvent.CE_CUSTOM_MSG  cmdType=={req.cmdType}");
                            if (req.cmdType == 1)
                            {
                                ConsultController = FTOutConsultImp.GetSdkObj(req.videoType);
                                ConsultController.FTJoinChannel(req.channelId, RequestCachData.Instance.storeID + "-" + RequestCachData.Instance.MacId);
                                Messenger.Default.Send<object>(null, "ShowVideoArea");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        PelveNo.Instance.WriteLog($"PrescriptionControl.xaml.cs  PharmacistEvent.CE_CUSTOM_MSG ", ex);
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog($"PrescriptionControl.xaml.cs  PharmacistEvent.CE_CUSTOM_MSG  string.IsNullOrEmpty(callbackData?.json_val)==true");
                }
            }
            else if (callbackData.PEvent == PharmacistEvent.CE_START_VIDEO)
            {
                // The ad video is stopped before the call; StartTalk needs ConsultController from
                // an earlier cmdType 1 message.
                if (this.IsADPlay)
                    this.ConsultADPlay.StopPlayVideo();
                PelveNo.Instance.WriteLog($"PrescriptionControl.xaml.cs  PharmacistEvent.CE_CUSTOM_MSG  ConsultController.StartVideo");
                this.StartTalk(null);
            }
            else if (callbackData.PEvent == PharmacistEvent.CE_AUDIT_RESULT)//在线审方结果：1处方通过；2处方未通过。
            {
                // string_val is split on '|' and needs at least three fields: "a|b|1" is a pass,
                // and "a|b|2|no dosage" is a failure with reason "no dosage". Fewer than three
                // fields are logged and ignored.
                string val = callbackData.string_val;
                string[] arr = val.Split('|');
                if (arr.Length < 3)
                {
                    App.OSSLog.Info($"value:{val}, format error");
                    return;
                }
                if (arr[2] == "1")
                {
                    this.DisplayCheckRecipeResult(true);
                }
                else
                {
                    this.DisplayCheckRecipeResult(false, $"审核不通过\n原因：{(arr.Length > 3 ? arr[3] : "")}");
                }

            }
            //通信，播报审方
            else if (callbackData.PEvent == PharmacistEvent.CE_SSS_PROGRESS)//审方中
            {

                // The pharmacist has begun the audit: the searching popup is swapped for the
                // waiting popup and the prescription URL is sent.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsPromptGridPoput = false;
                    IsAuditAwaitGridPoput = true;
                }));
                PelveNo.Instance.WriteLog($"药剂师正在审方");
                PrescriptionControl.SendPrescriptionUrl();
            }
            else if (callbackData.PEvent == PharmacistEvent.CE_PEER_BEG_TALK)
            {
                // The pharmacist's name is looked up locally first and then through the web
                // service; if neither finds it, the name and prompt text stay as they were.
                DoctorInfo doc = null;
                DoctorDmn.Instance.GetDrugDetail(callbackData.string_val, out doc);
                if (doc != null)
                {
                    PrescriptionData.Instance.Pharmacist = doc.fullName;
                    PromptText.Text = "等待药师接受业务";
                    return;
                }

                var dms = new List<string>();
                dms.Add(callbackData.string_val);
                List<DoctorInfo> dlist = new List<DoctorInfo>();
                DradaRio.Service.APPMWebService.Instance.GetDoctorsDetails(dms, ref dlist);
                if (dlist != null && dlist.Count > 0)
                {
                    PrescriptionData.Instance.Pharmacist = dlist[0].fullName;
                    PromptText.Text = "等待药师接受业务";
                    return;
                }
            }
        }
        #endregion

        #region UI逻辑

        #region 窗体交互方法

        /// <summary>
        /// The status query runs on a worker task; Dispatcher.Invoke then does the UI work
        /// synchronously. Status 0 starts the local pharmacist flow, a negative status asks for a
        /// retry, and any other status is shown with both prompt callbacks moving to the next step.
        /// </summary>
        private void localPharm_btn_Click(object sender, RoutedEventArgs e)
        {
            //使用线程执行http方式
            Task.Factory.StartNew(() =>
            {
                int status = TryGetPrescriptionUrl();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    string promptStr = "";
                    var win = ElementHelper.GetParentObject<Window>(this);
                    if (status == 0)
                    {
                        LocalPharmCheckPrescription();
                    }
                    else if (status < 0)
                    {
                        promptStr = "获取药师失败，请重试。";
                        PromptWindow4.Instance2.SetPromptText(promptStr, true, "确定", win);
                        return;
                    }
                    else
                    {
                        if (status == 1)
                            promptStr = "处方已通过。";
                        else if (status == 2)
                            promptStr = "处方未通过" + (string.IsNullOrEmpty(reason) ? "" : "：" + reason);
                        else if (status == 100)
                            promptStr = "处方数据受限,不能审方";
                        else if (status == 200)
                            promptStr = "处方没有药品,不能审方";
                        else
                            promptStr = $"未知审核状态：{status}";
                        PromptWindow4.Instance2.SetPromptText(promptStr, true, "确定", win, () =>
                        {
                            ParentControl.OnNextRequest();
                        }, () =>
                        {
                            ParentControl.OnNextRequest();
                        });
                    }
                }));
            });
        }
        /// <summary>
        /// Only opens the phone keypad panel; binding happens in submit_Click.
        /// </summary>
        private void takeAwayPrescription_btn_Click(object sender, RoutedEventArgs e)
        {
            //弹出输入手机界面
            numberGrid.Visibility = Visibility.Visible;
        }
        private void chooseAuditResult_btn_Click(object sender, RoutedEventArgs e)
        {
            localPharmChooseResult();
        }
        /// <summary>
        /// ShowDialog blocks until the pharmacist decides. The callback saves the decision, and the
        /// code after the dialog runs only when the callback returned with isShowResult set.
        /// </summary>
        private void localPharmChooseResult()
        {
            try
            {
                var win = new CheckRecipeResultWindow();
                bool isShowResult = false;
                bool isPass = false;
                string noPassReason = null;
                win.LocalPharmCheckResultCallback += (r, reason) =>
                {
                    var re = new SavaLocalPharmAudit();
                    re.reason = reason;
                    re.acount = this.localPharmAccount;
                    re.busiId = PrescriptionData.Instance.TaskLongId;
                    re.code = ConsultBusinessDmn.Instance.code;
                    // The callback's r is true for pass, saved as status 1, and false for fail,
                    // saved as status 2.
                    re.status = r ? 1 : 2;
                    var data = new Result<object, SavaLocalPharmAuditData>();
                    var ret = DradaRio.Service.APPMWebService.Instance.SaveLocalPharmAudit(re, ref data);
                    // When saving fails, the server message (or a default text) is shown; without
                    // a resultObject the callback returns false and nothing is applied, otherwise
                    // the server's status and reason are used. Example: the save fails but
                    // resultObject.status is 1, so the prescription counts as passed.
                    if (ret != 0)
                    {
                        PelveNo.Instance.WriteLog($"保存驻店药师审方结果失败,{ret}");
                        string str = !string.IsNullOrEmpty(data?.msg) ? data.msg : "保存审核结果失败";
                        PromptWindow4.Instance2.SetPromptText(str, true);
                        if (data?.resultObject == null)
                            return false;
                        isPass = data.resultObject.status == 1;
                        noPassReason = data.resultObject.reason;
                    }
                    else
                    {
                        isPass = r;
                        noPassReason = reason;
                    }
                    isShowResult = true;
                    return true;
                };
                win.ShowDialog();
                // The result is applied just as DisplayCheckRecipeResult does, then PharDoNext(99)
                // is called and the take-away button is refreshed.
                if (isShowResult)
                {
                    PrescriptionData.Instance.AuditStatus = isPass ? 1 : 2;
                    if (isPass)
                    {
                        if (IsPrescriptionOverNoWait == 1)
                        {
                            PelveNo.Instance.WriteLog("IsPrescriptionOverNoWait == 1");
                            PharmStatus(0);
                            takeAwayPrescription_btn.Visibility = Visibility.Hidden;
                            ParentControl.OnNextRequest();
                        }
                    }
                    else
                    {
                        PromptWindow2.Instance.SetPromptText($"处方审核不通过: {noPassReason}", isBtnShow: true, btnText: "确定");
                        if (IsPrescriptionOverNoWait == 1)
                        {
                            PelveNo.Instance.WriteLog("IsPrescriptionOverNoWait == 1");
                            if (IsStartTaskOnNext == 1)
                            {
                                ParentControl.OnNextRequest();
                            }
                            else
                            {
                                ParentControl.OnReturnRequest();//退回到主页
                            }
                        }
                    }
                    ConsultBussinessControl.Instance.PharDoNext(99);
                    PharmStatus(0);
                    isHaveAuditResult = true;
                    IsPrescriptionTakeAwayBtnAvailable();
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("PrescriptionControl.xaml.cs localPharmChooseResult 异常", ex);
            }
        }
        /// <summary>
        /// 0 shows the pharmacist name and hides the local-pharmacist button, 1 does the reverse,
        /// and other values change nothing; the update is queued to the UI thread.
        /// </summary>
        private void PharmStatus(int state)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (state == 0)
                {
                    PharmacistName.Visibility = Visibility.Visible;
                    localPharm_btn.Visibility = Visibility.Collapsed;
                }
                else if (state == 1)
                {
                    PharmacistName.Visibility = Visibility.Collapsed;
                    localPharm_btn.Visibility = Visibility.Visible;
                }
            }));
        }
        /// <summary>
        /// Walks the visual tree under obj, adding each child of type T and then recursing into it,
        /// inside an action queued on the dispatcher.
        /// </summary>
        public List<T> GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {

            DependencyObject child = null;
            List<T> childList = new List<T>();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
                {
                    child = VisualTreeHelper.GetChild(obj, i);

                    if (child is T)
                    {
                        childList.Add((T)child);
                    }
                    childList.AddRange(GetChildObjects<T>(child));
                }
            }));
            return childList;

        }

        /// <summary>
        /// The refresh also collapses numberGrid, which closes the phone panel.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            IsPrescriptionTakeAwayBtnAvailable();
        }

        /// <summary>
        /// Spaces are ignored, so "123 4567 8901" counts as 11 digits and enables submit.
        /// </summary>
        private void tbxPhone_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbxPhone.Text.Replace(" ", "").Length == 11)
                submit.IsEnabled = true;
            else
                submit.IsEnabled = false;
        }

        /// <summary>
        /// Binds the prescription to the typed phone number with a synchronous call on the UI
        /// thread; the input is cleared whether or not it succeeds.
        /// </summary>
        private void submit_Click(object sender, RoutedEventArgs e)
        {
            string phoneNum = tbxPhone.Text.Replace(" ", "");


            PelveNo.Instance.WriteLog($"合规业务流程 BindPhonePres 绑定业务到手机号 MobilePhoneNo:{phoneNum}");
            var result = APPMWebService.GetInstance().BindPhonePres(phoneNum, PrescriptionData.Instance.TaskLongId, ConsultBusinessDmn.Instance.code);
            // 0 marks the business as bound, which disables and hides the take-away button; -34
            // already bound, -35 prescribed by a pharmacist, -29 business not found, anything else
            // a generic failure.
            if (result == 0)
            {
                MainWindow.kPromptBox.SetPromptText("绑定成功");
                isBind = true;
                IsPrescriptionTakeAwayBtnAvailable();
            }
            else
            {
                PelveNo.Instance.WriteLog($"BindPhonePres failed,taskId={PrescriptionData.Instance.TaskLongId}, result={result}");
                if (result == -34)
                {
                    MainWindow.kPromptBox.SetPromptText("处方已被绑定");
                }
                else if (result == -35)
                {
                    MainWindow.kPromptBox.SetPromptText("药师开的处方不能绑定");
                }
                else if (result == -29)
                {
                    MainWindow.kPromptBox.SetPromptText("未找到该业务");
                }
                else
                {
                    MainWindow.kPromptBox.SetPromptText("绑定失败");
                }
            }
            //清空键盘输入
            tbxPhone.Text = "";

        }
        /// <summary>
        /// The pressed button's content is the command; once 11 digits are entered, a number the
        /// phone regex rejects is reported and cleared.
        /// </summary>
        private void numInput_Click2(object sender, RoutedEventArgs e)
        {
            var a = e.Source as Button;
            string str;
            str = (string)a.Content;
            if (str != null)
                NumInput(tbxPhone, str);

            if (tbxPhone.Text.Replace(" ", "").Length == 11 && !RegexDeal.CheckPhoneNo(tbxPhone.Text.Replace(" ", "")))
            {
                MainWindow.kPromptBox.SetPromptText("手机号格式不正确");
                tbxPhone.Text = "";
            }
        }
        /// <summary>
        /// "确定" does nothing here. When the font size is not 30, the first key press switches the
        /// box to black 30-point text and clears the placeholder.
        /// </summary>
        private void NumInput(TextBox tbx, string command)
        {
            if (command == "确定")
            {
                return;
            }
            else
            {
                if (tbx.FontSize != 30)
                {
                    tbx.Foreground = Brushes.Black;
                    tbx.FontSize = 30;
                    tbx.Clear();
                }
                if (command == "清空")
                {
                    tbx.Clear();
                }
                else if (command == "删除")
                {
                    // Trailing spaces are trimmed first, so deleting from "123 " gives "12" and
                    // the grouping space never stays behind on its own.
                    tbx.Text = tbx.Text.TrimEnd(' ');
                    if (tbx.Text.Length > 0)
                        tbx.Text = tbx.Text.Remove(tbx.Text.Length - 1, 1);
                }
                else
                {
                    // Digits are refused after 11; a space is added after the 3rd and 7th digit,
                    // giving the "123 4567 8901" layout that submit_Click strips again.
                    if (tbx.Text.Replace(" ", "").Length > 10)
                        return;

                    tbx.AppendText(command);
                    if (tbx.Text.Replace(" ", "").Length == 3 || tbx.Text.Replace(" ", "").Length == 7)
                        tbx.AppendText(" ");
                }

            }
        }
        /// <summary>
        /// Also collapses the phone panel. The button is enabled only when unbound with a result;
        /// manual entry types hide it, new-mode login channel 2 hides it, and channel 1 or old mode
        /// shows it under the same rule, e.g. isBind false and isHaveAuditResult true gives
        /// Visible.
        /// </summary>
        private void IsPrescriptionTakeAwayBtnAvailable()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                numberGrid.Visibility = Visibility.Collapsed;

                takeAwayPrescription_btn.IsEnabled = !isBind && isHaveAuditResult;
                if (HomePage.Entry == EntryType.SheBao || HomePage.Entry == EntryType.ArtificialService)//人工身份进入
                {
                    takeAwayPrescription_btn.Visibility = Visibility.Collapsed;
                }
                else if (ParasConditionContainer.Instance.IsNewUserLoginMode)
                {
                    if (UserInfoDmn.Instance.LoginChannel == 2)//手机号登录
                    {
                        takeAwayPrescription_btn.Visibility = Visibility.Collapsed;
                    }
                    else if (UserInfoDmn.Instance.LoginChannel == 1)//扫码登录
                    {
                        takeAwayPrescription_btn.Visibility = !(isBind || !isHaveAuditResult) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
                else
                {
                    takeAwayPrescription_btn.Visibility = !(isBind || !isHaveAuditResult) ? Visibility.Visible : Visibility.Collapsed;
                }//合规替代之前逻辑

            }));
        }

        /// <summary>
        /// Assigning each popup property to itself pushes the stored flags into IsOpen once the
        /// control is loaded; clearing the hidden flag lets failure popups open again.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IsPromptGridPoput = IsPromptGridPoput;
            IsAuditAgainGridPoput = IsAuditAgainGridPoput;
            IsAuditAwaitGridPoput = IsAuditAwaitGridPoput;
            isUserHidenAuditStatusPopup = false;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the reset synchronously, so every flag and popup is cleared
        /// before the caller starts a new audit.
        /// </summary>
        public void PageInit()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                isBind = false;
                isHaveAuditResult = false;
                IsAuditAgainGridPoput = false;
                IsAuditAwaitGridPoput = false;
                IsPromptGridPoput = false;

                previewBtn.IsEnabled = false;
                IsPrescriptionTakeAwayBtnAvailable();

                PharmStatus(0);

                errorMessage.Text = "提交处方审核失败";

                // The QR panel shows only in VIP consult mode and not for the manual-service
                // entry.
                if (!StoreInfoDmn.Instance.IsVIPConsultMode)
                {
                    qrCodePanel.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (HomePage.Entry == EntryType.ArtificialService)
                    {
                        qrCodePanel.Visibility = Visibility.Hidden;
                    }
                    else
                        qrCodePanel.Visibility = Visibility.Visible;
                }

                PelveNo.Instance.WriteLog("处方 PageInit");
                // Clearing the business flag here means a StartAudit left over from an earlier
                // page stops at its next check.
                InInsuranceBusi = false;

                HideWaitDoctorConfirmPrompt();

                ShowOrHideSupervisePhone();
            }));
        }

        private void ShowOrHideSupervisePhone()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The supervision phone is hidden only when kPicStyle equals 8; errors while
                    // setting it go to the console.
                    if (MainWindow.kPicStyle == 8)
                    {
                        this.supervisePhone.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.supervisePhone.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }));
        }

        /// <summary>
        /// Opens the prescription image page with the shared URL; the button is enabled only after
        /// a URL has been obtained.
        /// </summary>
        private void previewBtn_Click(object sender, RoutedEventArgs e)
        {
            var nv = NavigatorContainer.Instance.MainContent;
            var rpw = new RemotePrescriptionWindow(prescriptionUrl, this.ParentControl, nv);
            nv.Navigator(rpw);
        }

        /// <summary>
        /// Closes the retry popup and queries the status again through the same path as the
        /// remote-check switch.
        /// </summary>
        private void ReCheckBtn_Click(object sender, RoutedEventArgs e)
        {
            IsAuditAgainGridPoput = false;
            SwitchToRemoteCheck();
        }

        /// <summary>
        /// Closes the searching popup and opens the retry popup with the message, unless the user
        /// hid the popups through PopupHiden.
        /// </summary>
        private void PharmacistLinkFailde(string str)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsPromptGridPoput = false;

                lock (SyncRoot)
                {
                    if (!isUserHidenAuditStatusPopup)
                        IsAuditAgainGridPoput = true;
                }

                errorMessage.Text = str;
            }));
        }

        /// <summary>
        /// Closes the searching popup only; any remote search already started continues.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IsPromptGridPoput = false;
        }

        /// <summary>
        /// Backing flags for the popup properties; isUserHidenAuditStatusPopup stays true from
        /// PopupHiden until the control's next Loaded event.
        /// </summary>
        public bool isPromptGridPoput = false;
        bool isUserHidenAuditStatusPopup = false;
        bool isAuditAwaitGridPoput = false;
        bool isAuditAgainGridPoput = false;
        /// <summary>
        /// Each popup property stores its flag and sets IsOpen on its element, so setters must run
        /// on the UI thread.
        /// </summary>
        public bool IsAuditAwaitGridPoput
        {
            get
            {
                return isAuditAwaitGridPoput;
            }
            set
            {
                isAuditAwaitGridPoput = value;
                this.AuditAwaitGrid.IsOpen = value;
            }
        }
        public bool IsAuditAgainGridPoput
        {
            get
            {
                return isAuditAgainGridPoput;
            }
            set
            {
                isAuditAgainGridPoput = value;
                // This popup is the retry panel opened by PharmacistLinkFailde; its retry button
                // calls SwitchToRemoteCheck.
                this.AuditAgainGrid.IsOpen = value;//休息一下的面板
            }
        }

        public bool IsPromptGridPoput
        {
            get
            {
                return isPromptGridPoput;
            }
            set
            {
                isPromptGridPoput = value;
                this.PromptGrid.IsOpen = value;
            }
        }

        /// <summary>
        /// The lock covers only queueing the action; the flag and the three closes are applied
        /// later on the UI thread.
        /// </summary>
        public void PopupHiden()
        {
            lock (SyncRoot)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    isUserHidenAuditStatusPopup = true;
                    IsAuditAgainGridPoput = false;
                    IsAuditAwaitGridPoput = false;
                    IsPromptGridPoput = false;
                }));
            }
        }

        /// <summary>
        /// 显示等待医生确认处方
        /// </summary>
        public void DisplayWaitDoctorConfirmPrompt()
        {
            // Shows the "waiting for the doctor to confirm" notice; PageInit hides it again
            // through HideWaitDoctorConfirmPrompt.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                waitDoctorConfirmPrompt.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// 隐藏等待医生确认处方
        /// </summary>
        public void HideWaitDoctorConfirmPrompt()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                waitDoctorConfirmPrompt.Visibility = Visibility.Hidden;
            }));
        }
        /// <summary>
        /// The clicked element's Tag must hold a DoctorInfo; any other sender or tag does nothing.
        /// </summary>
        private void CheckDoctQualification_Click(object sender, RoutedEventArgs e)
        {
            var sen = sender as FrameworkElement;
            if (sen == null) return;
            var info = sen.Tag as DoctorInfo;
            if (info != null)
            {
                var win = new CertificateWindow(info);
                win.Show();
            }
        }
        #endregion

        #region 音视频

        /// <summary>
        /// Handler for the "StartTalk" message and for CE_START_VIDEO; it needs ConsultController
        /// from a cmdType 1 message, and the view handles are IntPtr.Zero when the flow resources
        /// are missing.
        /// </summary>
        public void StartTalk(string msg)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                PelveNo.Instance.WriteLog($"video1 startTalk local={this.LocalView}, remote={this.RemoteView},ConsultController={this.ConsultController}");
                int ret = this.ConsultController.FTStartTalk(this.LocalView, this.RemoteView);
                PelveNo.Instance.WriteLog($"video1 startTalk end {ret}");
            }));

        }
        #endregion

        #endregion
    }
}
