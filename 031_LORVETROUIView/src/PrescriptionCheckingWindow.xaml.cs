/*
 * Drives a prescription-review window. It asks a web service, or YiBaoService for the JiangSuYiBao
 * type, for the prescription's audit status. Depending on that status it shows an existing result,
 * lets an in-store pharmacist audit through LocalCheckRecipeWindow, or logs into the ConsultSdk
 * dispatcher on a background thread to queue a remote pharmacist. Dispatcher events reach
 * ConsultSdkCallback, are handled on the UI thread and update the status text through
 * setPrecriptionTextEx, until PrescriptCheck or OnLocalPharmAuditSuccess shows a final outcome and
 * locks that text. StartTimer marks the review finished, and StartCountdown then runs a countdown
 * that posts a timeout message. ResetInfo must run before a review starts, because it clears
 * closed, which ActuralClear needs before it will end the SDK session.
 */
using AnswerCtl;
using LORVETRO.APP.IocFactory;
using BriviNex.Manager;
using BriviNex.VisualCall;
using SyreTia.DataDefine;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Device.VideoSdk;
using DradaRio;
using DradaRio.Business;
using DradaRio.Service;
using DradaRio.Store;
using DradaRio.SysPara;
using DradaRio.User;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Mode.SerializableData;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views.Prescription;
using GalaSoft.MvvmLight.Messaging;
using JalriNix;
using APPMWebService = DradaRio.Service.APPMWebService;
using AppConfigSetting = SyreTia.Utility.AppConfigSetting;
using System;
using System.Collections.Generic;
using System.Net.Cache;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace LORVETRO.UI.View
{
    public partial class PrescriptionCheckingWindow : Window
    {
        /// <summary>
        /// One-second ticker behind the auto-close countdown; it is started only by StartCountdown.
        /// </summary>
        private DispatcherTimer dTimer = new DispatcherTimer();
        /// <summary>
        /// One-shot five-second timer that reveals the close button; SetWaitTimer arms it and
        /// StartTimer or CloseWaitTimer cancel it.
        /// </summary>
        private DispatcherTimer dTimerShowCloseBtn = new DispatcherTimer();
        /// <summary>
        /// One-shot five-second delay after a non-retrial review finishes, before the bind/QR area
        /// is shown.
        /// </summary>
        private DispatcherTimer displayTimer = new DispatcherTimer();
        /// <summary>
        /// Local pharmacist picker dialog; kept so it can be closed when this window is hidden.
        /// </summary>
        private LocalCheckRecipeWindow lcrw;
        /// <summary>
        /// Dispenser dialog opened from the dispenser button; kept so it can be closed on hide.
        /// </summary>
        private LORVETRO.UI.View.Views.DispenserWindow dw;
        InputWindow inputWindow = new InputWindow(InputWindowType.PhoneInput);
        /// <summary>
        /// Last pharmacist event passed to setPrecriptionTextEx; CloseClick and RetrialClick read
        /// it to decide whether to ask for confirmation.
        /// </summary>
        PharmacistEvent state = PharmacistEvent.CE_NONE;
        /// <summary>
        /// Shared by CloseClick and RetrialClick, so a press of either button within three seconds
        /// of the last accepted press is ignored. The default MinValue lets the first press
        /// through.
        /// </summary>
        private DateTime lastClickBtnTm;
        /// <summary>
        /// Remaining seconds shown by dTimer_Tick; StartCountdown sets it to 60.
        /// </summary>
        private int countdown;
        /// <summary>
        /// Starts true so ActuralClear does nothing until ResetInfo opens a session, and
        /// ActuralClear sets it back so teardown runs only once per session.
        /// </summary>
        private bool closed = true;
        /// <summary>
        /// When true, audit saves and the dispenser use prescriptionCheckData's BusiId and Code.
        /// When false they use the global PrescriptionData task id and ConsultBusinessDmn code. It
        /// also keeps StartTimer from starting displayTimer.
        /// </summary>
        private bool isRetrial = false;
        /// <summary>
        /// Set by StartTimer and cleared by ResetInfo; StartCountdown will not run until it is
        /// true.
        /// </summary>
        private bool isFinished = false;
        /// <summary>
        /// True once the dispatcher reports CE_NONE. The offline and disconnect handlers check it
        /// before showing the retrial button.
        /// </summary>
        private bool InRecipeCheck = false;
        //用户选择远程药师审核
        bool isUserChooseRemotePhar = false;
        /// <summary>
        /// Account of the pharmacist chosen in LocalCheckRecipeWindow; it is sent as the auditor in
        /// GetSaveLocalPharmAuditParam.
        /// </summary>
        string localPharmAccount = string.Empty;
        /// <summary>
        /// Current prescription: its BusiId, Code, Url, check type and candidate pharmacist
        /// Accounts. RetrialStart and LocalPharmRetrial replace it only when given non-null data.
        /// </summary>
        LORVETRO.UI.View.Mode.PrescriptionCheckData prescriptionCheckData = new LORVETRO.UI.View.Mode.PrescriptionCheckData();
        //是否可改变审核区域文字
        bool canModifyText = true;
        /// <summary>
        /// Read by displayTimer_Tick: when the user is not validated, true shows the bind-success
        /// panel instead of the QR panel.
        /// </summary>
        public bool isAutoBindSuccess = false;
        public PrescriptionCheckingWindow()
        {
            // XAML elements must exist before the handlers and text assignments below touch them.
            InitializeComponent();
            this.dTimer.Tick += new EventHandler(this.dTimer_Tick);
            this.dTimer.Interval = new TimeSpan(0, 0, 1);
            this.dTimerShowCloseBtn.Tick += new EventHandler(this.dTimerShowCloseBtn_Tick);
            this.dTimerShowCloseBtn.Interval = new TimeSpan(0, 0, 5);
            this.displayTimer.Tick += new EventHandler(this.displayTimer_Tick);
            this.displayTimer.Interval = TimeSpan.FromSeconds(5);
            this.Owner = System.Windows.Application.Current.MainWindow;
            // The same value is used as the text of both the bind title and the QR title.
            this.bindTitle.Text = this.qrcodeTitle.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.QrcodeTitle);
            // If the QR image fails to load, the fallback list-page image and its tip text are
            // used; '|' in the tip text becomes a line break.
            this.qrcode_fenrelio.ImageFailed += (s,ev)=>
            {
                (s as System.Windows.Controls.Image).Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.ListPageQr), UriKind.Relative));
                this.title_fenrelio.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.EvaluatePageDownTips).Replace('|', '\r');
            };
            this.MouseDown += (s, e) =>
            {
                // Any mouse press or key press inside this window increments the X of the shared
                // MouseMoveHandler.MousePoint.
                SyreTia.Utility.MouseMoveHandler.MousePoint.X += 1;
            };
            this.KeyDown += (s, e) =>
            {
                SyreTia.Utility.MouseMoveHandler.MousePoint.X += 1;
            };
        }
        //显示关闭按钮定时器
        void dTimerShowCloseBtn_Tick(object sender, EventArgs e)
        {
            // Fires once: the close button appears after five seconds and the timer stops itself.
            this.CloseBtn.Visibility = Visibility.Visible;
            this.dTimerShowCloseBtn.Stop();
        }

        /// <summary>
        /// 审方地址显示失败
        /// </summary>
        private void WebContain_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            // Marks the navigation failure handled and shows the exception message in WebTips
            // instead.
            e.Handled = true;
            WebTips.Text = e.Exception.Message;
        }

        /// <summary>
        /// One-shot handler started by StartTimer for non-retrial reviews; it stops itself at the
        /// end. When kUserValidate is 1 it shows the fenrelio panel. That panel uses QrCodeDmn's QR
        /// code and title if a code is present, otherwise the default list-page image and tip.
        /// </summary>
        private void displayTimer_Tick(object sender, EventArgs e)
        {
            this.bindRecipeGrid.Visibility = Visibility.Visible;
            if (UserInfoDmn.kUserValidate == 1)
            {
                this.fenrelio.Visibility = Visibility.Visible;
                if (!string.IsNullOrEmpty(QrCodeDmn.Instance.KQrCode))
                {
                    this.qrcode_fenrelio.Source = new BitmapImage(new Uri(QrCodeDmn.Instance.KQrCode, UriKind.RelativeOrAbsolute));
                    this.title_fenrelio.Text = QrCodeDmn.Instance.kQrTitle.Replace('|', '\r');
                }
                else
                {
                    this.qrcode_fenrelio.Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.ListPageQr), UriKind.Relative));
                    this.title_fenrelio.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.EvaluatePageDownTips).Replace('|', '\r');
                }
            }
            else
            {
                // An unvalidated user sees only the bind-success panel, and only if auto-binding
                // succeeded; otherwise just the bind grid is shown.
                if (this.isAutoBindSuccess)
                {
                    this.bindSuccess.Visibility = Visibility.Visible;
                }
            }
            this.displayTimer.Stop();
        }

        private void dTimer_Tick(object sender, EventArgs e)
        {
            // The value is shown before it is decremented. Starting from 60, the ticks show 60
            // down to 0, and the 61st tick takes countdown to -1, so the window times out about 61
            // seconds after StartCountdown.
            this.Tips.Text = this.tips_checking.Text = string.Format("{0}秒后自动关闭窗口", this.countdown);
            this.countdownText.Text = this.countdown.ToString();
            this.countdown--;
            if (this.countdown < 0)
            {
                PelveNo.Instance.WriteLog("PrescriptionCheckingWindow 超时关闭窗口");
                this.dTimer.Stop();
                // Closing is not done here; a RETRIAL_TIMEOUT message goes to the worker queue,
                // whose handler decides what to do.
                Messenger.Default.Send<QueueData>(new QueueData(QueueDataType.RETRIAL_TIMEOUT), "PutWorkerQueueData");
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            if ((DateTime.Now - this.lastClickBtnTm).TotalSeconds < 3)
            {
                return;
            }
            this.lastClickBtnTm = DateTime.Now;
            // These three states mean a remote review is matched, accepted or queued, so leaving
            // asks for confirmation first. A "no" answer leaves isAudit false and aborts the
            // close.
            switch (this.state)
            {
            case PharmacistEvent.CE_MATCH_SUCCEED:
            case PharmacistEvent.CE_DRUGGIST_RECV_TASK:
            case PharmacistEvent.CE_NO_CONSULT:
                {
                    bool isAudit = false;
                    PromptWindow4.Modalinstance3.SetPromptText("正在进行审方业务，是否退出？", true, "是", null, delegate
                    {
                        isAudit = true;
                    }, delegate
                    {
                        isAudit = false;
                    });
                    if (!isAudit)
                    {
                        return;
                    }
                    break;
                }
            }
            // Any prompt is hidden and the window is hidden before teardown; ActuralClear then
            // ends the SDK task only if a session is open.
            PromptWindow2.Instance.Hide();
            this.Hide();
            this.ActuralClear();

        }

        /// <summary>
        /// Does the actual teardown. It ends the dispatcher task, logs out, stops both timers,
        /// drops the SDK callback and video, hides the window and broadcasts
        /// PrescriptionCheckingWindowHidden. The closed flag makes repeated calls do nothing.
        /// </summary>
        private void ActuralClear()
        {
            if (this.closed)
            {
                return;
            }
            PelveNo.Instance.WriteLog("PrescriptionCheckingWindow ActuralClear ConsultSdk.CustomEndTask");
            ConsultSdk.CustomEndTask();
            //调度登出
            ConsultSdk.CustomLogout();
            this.closed = true;
            if (this.dTimer.IsEnabled)
            {
                this.dTimer.Stop();
            }
            if (this.dTimerShowCloseBtn.IsEnabled)
            {
                this.dTimerShowCloseBtn.Stop();
            }
            this.UnregisterEvent();
            this.Visibility = Visibility.Hidden;
            Messenger.Default.Send<object>(null, "PrescriptionCheckingWindowHidden");
        }

        /// <summary>
        /// Starts a new remote review for the same prescription. It uses the same debounce and
        /// confirmation as CloseClick, then ends the current dispatcher session before asking for
        /// the prescription's current status.
        /// </summary>
        private void RetrialClick(object sender, RoutedEventArgs e)
        {
            if ((DateTime.Now - this.lastClickBtnTm).TotalSeconds < 3)
            {
                return;
            }
            this.lastClickBtnTm = DateTime.Now;
            switch (this.state)
            {
            case PharmacistEvent.CE_MATCH_SUCCEED:
            case PharmacistEvent.CE_DRUGGIST_RECV_TASK:
            case PharmacistEvent.CE_NO_CONSULT:
                {
                    bool isAudit = false;
                    PromptWindow4.Modalinstance3.SetPromptText("正在进行审方业务，是否重审？", true, "是", null, delegate
                    {
                        isAudit = true;
                    }, delegate
                    {
                        isAudit = false;
                    });
                    if (!isAudit)
                    {
                        return;
                    }
                    break;
                }
            }
            //调度登出
            PelveNo.Instance.WriteLog("PrescriptionCheckingWindow RetrialClick ConsultSdk.CustomEndTask");
            ConsultSdk.CustomEndTask();
            ConsultSdk.CustomLogout();
            if (this.dTimer.IsEnabled)
            {
                this.dTimer.Stop();
            }
            // JiangSuYiBao prescriptions are looked up through YiBaoService; all others through
            // PcSearchPicUrl with BusiId and Code. A nonzero code or a null response stops here
            // with a failure prompt.
            SearchPicRsp rsp = null;
            int rtv=-1;
            if (prescriptionCheckData.prescriptionCheckType == LORVETRO.UI.View.Mode.PrescriptionCheckType.JiangSuYiBao)
            {
                rtv = YiBaoService.Instance.GetYiBaoPrescriptionCheckData(prescriptionCheckData.BusiId, ref rsp);
            }
            else
            {
                rtv = APPMWebService.Instance.PcSearchPicUrl(prescriptionCheckData.BusiId, ref rsp, prescriptionCheckData.Code);
            }
            if (rtv != 0 || rsp == null)
            {
                PelveNo.Instance.WriteLog(string.Format("获取推药处方单失败, errorCode:{0}", rtv));
                PromptWindow2.Instance.SetPromptText("获取药师失败!", true);
                return;
            }
            //江苏医保数据 设置处方单用药类型
            if (prescriptionCheckData.prescriptionCheckType == LORVETRO.UI.View.Mode.PrescriptionCheckType.JiangSuYiBao)
            {
                // For JiangSuYiBao, a Chinese-medicine prescription (zycf true) sets presTypeCode
                // to "2" and any other to "1"; mCAType is copied as given.
                JiangSuMiAuditPrescriptionBusinessDmn.Instance.presTypeCode = rsp.zycf ? "2" : "1";
                JiangSuMiAuditPrescriptionBusinessDmn.Instance.mCAType = rsp.mCAType;
            }
            // The pharmacist CA list is replaced only when the response carries a non-empty one,
            // so an empty list keeps the previous value.
            if (rsp.pharmCaList!=null&&rsp.pharmCaList.Count>0)
            {
                ConsultBusinessDmn.Instance.pharmCaList = rsp.pharmCaList;
            }
            // Any positive status already has a result, so its reason is prompted first. The
            // branches below then also show that status in the window.
            if (rsp.status > 0)
            {
                PromptWindow2.Instance.SetPromptText(string.Format("已审核：{0}", rsp.reason), true);
            }
            // Status 0 means not yet audited. The response's candidate accounts, status and URL
            // are copied into prescriptionCheckData, a new dispatcher login starts through
            // RetrialStart, and RegistrationEvent subscribes to SDK events and starts video.
            if (rsp.status==0)
            {
                this.ReTrialBtn.Visibility = Visibility.Hidden;
                prescriptionCheckData.Accounts = rsp.optionPharms;
                prescriptionCheckData.PrescriptionStatus = rsp.status;
                prescriptionCheckData.Url = rsp.url;
                this.RetrialStart(this.prescriptionCheckData, rsp.zycf);
                this.RegistrationEvent();
                return;
            }
            //已审核通过
            else if (rsp.status==1)
            {
                this.PrescriptCheck(true, "", this.state);
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            //审核不通过
            else if (rsp.status == 2)
            {
                if (!string.IsNullOrEmpty(rsp?.reason))
                {
                    this.PrescriptCheck(false, "审方不通过:" + rsp?.reason, this.state);
                }
                else
                {

                    this.PrescriptCheck(false, "审方不通过", this.state);
                }
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            else if (rsp.status == 100)
            {
                this.setPrecriptionTextEx("该患者信息不符合审方标准,处方无效，仅为药品推荐", this.state, -1);
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            else if (rsp.status == 200)
            {
                this.setPrecriptionTextEx("处方没有药品", this.state, -1);
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                this.setPrecriptionTextEx("获取处方信息失败", this.state, -1);
                PelveNo.Instance.WriteLog(string.Format("获取处方信息失败, rsp.status:{0}", rsp.status));
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one CloseCallback subscription, however often the
        /// bind button is pressed.
        /// </summary>
        private void BindButton_Click(object sender, RoutedEventArgs e)
        {
            this.inputWindow.CloseCallback -= this.InputWindow_CloseCallback;
            this.inputWindow.CloseCallback += this.InputWindow_CloseCallback;
            this.inputWindow.ShowDialog();
        }

        private void InputWindow_CloseCallback(int rtv, string phone)
        {
            // Only a zero result counts as bound. The phone number is masked by replacing
            // characters 3 to 6, so "12345678901" becomes "123****8901". The number needs at least
            // seven characters for Remove to succeed.
            if (rtv == 0)
            {
                this.bindSuccess.Visibility = Visibility.Visible;
                this.phone.Text = phone.Remove(3, 4).Insert(3, "****");
            }
        }

        /// <summary>
        /// OldValue true means the window is being hidden. In that case the countdown text,
        /// dispenser and close buttons are cleared and any child dialogs are closed.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.OldValue)
            {
                this.Tips.Text = this.tips_checking.Text = this.countdownText.Text = string.Empty;
                this.SetDispenserBtnVisibility(Visibility.Collapsed);
                this.CloseBtn.Visibility = Visibility.Hidden;
                this.dw?.Close();
                if (this.inputWindow.IsActive || this.inputWindow.IsVisible)
                {
                    this.inputWindow.Hide();
                }
                this.lcrw?.Close();
            }
            else
            {
                // When the window becomes visible, a QR code is built pointing at the
                // official-account service with this task id and store id. The service URL comes
                // from the trade service, falling back to the WCOAServer setting, and gets a
                // trailing '/' if it lacks one.
                ITradeServerConfig trade = TradeIocFactory.GetTradeServiceInstance(false) as ITradeServerConfig;
                string operateUrl = trade.GetTradeServiceUrl("WeChatOfficialService");
                if (string.IsNullOrEmpty(operateUrl))
                {
                    operateUrl = AppConfigSetting.GetValue("WCOAServer");
                }
                if (operateUrl[operateUrl.Length - 1] != '/')
                {
                    operateUrl += "/";
                }
                string url = operateUrl + "app.jsp?fendavel.chufang=" + DradaRio.Prescription.PrescriptionData.Instance.TaskId + "&storeId=" + AppConfigSetting.GetValue("storeID");
                this.QrCode.Source = QrcodeHelper.CreateQrCode(url, 120, 120);
            }
            // Reset on every show and hide, so the in-store pharmacist option is offered again for
            // the next review.
            isUserChooseRemotePhar = false;
        }

        /// <summary>
        /// 本地/远程药师审核按钮点击事件
        /// </summary>
        private void LocalCheckRecipeButton_Click(object sender, RoutedEventArgs e)
        {
            // The status is checked first. A negative value means the lookup failed, and a
            // positive one means a result already exists and is shown instead of starting a local
            // audit.
            string reason;
            bool isChinesePres;
            int auditStatus = GetPrescriptionCheckingUrl(out reason, out isChinesePres);
            if (auditStatus < 0)
            {
                PromptWindow4.Instance2.SetPromptText("获取药师失败，请重试。");
                return;
            }
            else if (auditStatus > 0)
            {
                OnLocalPharmAuditSuccess(auditStatus, reason);
                PromptWindow4.Instance2.SetPromptText("已有审核结果,不能再次审方。");
                return;
            }

            List<LocalPharm> localPharmList = new List<LocalPharm>();
            // Pharmacists are offered only when the call succeeds with a non-empty list. Two
            // specific return codes get their own prompts, and any other failure shows nothing.
            var rtn = APPMWebService.Instance.GetLocalPharm(prescriptionCheckData.BusiId, ref localPharmList, prescriptionCheckData.Code);
            if (rtn == 0 && localPharmList != null && localPharmList.Count > 0)
            {
                lcrw = new LocalCheckRecipeWindow();
                localPharmList.ForEach(p => lcrw.LocalPharmList.Add(p));
                // After a pharmacist logs in, their avatar (if any), title and name are shown.
                // Their account is kept for GetSaveLocalPharmAuditParam, and the checking grid is
                // revealed.
                lcrw.LocalPharmLoginSuccessCallback += delegate (LocalPharm p)
                {
                    var entry = p;
                    if (!string.IsNullOrEmpty(entry.avatar))
                    {
                        this.DruggistImage.Source = new BitmapImage(new Uri(entry?.avatar, UriKind.RelativeOrAbsolute));
                    }
                    this.DruggistDescribe.Text = entry.title;
                    this.DruggistName.Text = entry.fullName;
                    this.localPharmAccount = entry.account;

                    this.checkingGrid.Visibility = Visibility.Visible;
                };
                // The picker can also hand off to a remote review via SwitchToRemoteCheck.
                lcrw.RemoteCheckCallback += this.SwitchToRemoteCheck;
                lcrw.Owner = this;
                // A true dialog result hides the retrial button; cancelling leaves the window as
                // it was.
                if (true == lcrw.ShowDialog())
                {
                    this.ReTrialBtn.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (rtn == -36)
                {
                    PromptWindow4.Instance.SetPromptText("该药店没有配置驻店药师");
                }
                else if (rtn == -63)
                {
                    PromptWindow4.Instance.SetPromptText("没有对应处方类型的药剂师");
                }
            }
        }

        /// <summary>
        /// Moves from in-store review to remote review. It flags the user's choice, which ResetInfo
        /// reads so it will not show the local grid, clears pharmacist and bind UI, and unlocks
        /// status text. It then routes on the prescription's current status.
        /// </summary>
        private void SwitchToRemoteCheck()
        {
            isUserChooseRemotePhar = true;
            PrescriptionText.Text = phone.Text = WebTips.Text = string.Empty;
            title.Text = "药师正在为您审核处方";

            bindRecipeGrid.Visibility = Visibility.Hidden;
            bindSuccess.Visibility = Visibility.Hidden;
            fenrelio.Visibility = Visibility.Hidden;
            localCheckRecipeGrid.Visibility = Visibility.Hidden;
            canModifyText = true;
            this.state = PharmacistEvent.CE_NONE;
            Tips.Text = "";
            DruggistImage.Source = null;
            DruggistName.Text = "";
            DruggistDescribe.Text = "";
            isRetrial = true;

            string reason;
            bool isChinesePres;
            int auditStatus = GetPrescriptionCheckingUrl(out reason, out isChinesePres);
            // A positive status prompts that a result exists, then also falls through to show that
            // result below.
            if (auditStatus > 0)
            {
                PromptWindow2.Instance.SetPromptText("已有审核结果,不能再次审核!", true);
            }
            // Status 0 sets DrugType to 1 for a Chinese-medicine prescription and 0 otherwise,
            // then logs into the dispatcher on a background thread.
            if (auditStatus == 0)
            {
                PrescriptionText.Text = "";
                isRetrial = true;
                DradaRio.Prescription.PrescriptionData.Instance.DrugType = isChinesePres ? 1 : 0;
                LoginDispacherServerAsync();
            }
            else if (auditStatus == 1)  //已审核通过
            {
                PrescriptCheck(true, "", this.state);
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            else if (auditStatus == 2) //审核不通过
            {
                if (string.IsNullOrEmpty(reason))
                {
                    PrescriptCheck(false, "审方不通过", this.state);
                }
                else
                {
                    PrescriptCheck(false, "审方不通过:" + reason, this.state);
                }
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            else if (auditStatus == 100)
            {
                this.setPrecriptionTextEx("该患者信息不符合审方标准,处方无效，仅为药品推荐", this.state, -1);
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            else if (auditStatus == 200)
            {
                this.setPrecriptionTextEx("处方没有药品", this.state, -1);
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                this.setPrecriptionTextEx("获取处方信息失败", this.state, -1);
                this.ReTrialBtn.Visibility = Visibility.Visible;
                PelveNo.Instance.WriteLog(string.Format("获取处方信息失败, rsp.status:{0}", auditStatus));
            }
        }

        /// <summary>
        /// The login runs on a background thread so the UI is not blocked; background threads do
        /// not keep the process alive on exit.
        /// </summary>
        private void LoginDispacherServerAsync() => new Thread(LoginDispacherServer) { IsBackground = true }.Start();

        /// <summary>
        /// 获取审方的link
        /// </summary>
        private int GetPrescriptionCheckingUrl(out string reason, out bool isChinesePres)
        {
            // Returns the prescription's audit status, or -1 when the service call fails or
            // returns nothing. Accounts is cleared up front, so a failed lookup leaves no
            // candidate pharmacists behind.
            int rtn = -1;
            this.prescriptionCheckData.Accounts = string.Empty;
            reason = null;
            isChinesePres = false;
            SearchPicRsp rsp = null;
            int addPrescriptionCheckData = -1;
            if (this.prescriptionCheckData.prescriptionCheckType == LORVETRO.UI.View.Mode.PrescriptionCheckType.JiangSuYiBao)
            {
                addPrescriptionCheckData = YiBaoService.Instance.GetYiBaoPrescriptionCheckData(prescriptionCheckData.BusiId, ref rsp);
            }
            else
            {
                addPrescriptionCheckData = APPMWebService.Instance.PcSearchPicUrl(prescriptionCheckData.BusiId, ref rsp, prescriptionCheckData.Code);
            }
            if (addPrescriptionCheckData != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("获取推药处方单失败, errorCode:{0}", addPrescriptionCheckData));
            }
            else if (rsp != null)
            {
                //江苏医保数据,设置处方单用药类型
                if (prescriptionCheckData.prescriptionCheckType == LORVETRO.UI.View.Mode.PrescriptionCheckType.JiangSuYiBao)
                {
                    JiangSuMiAuditPrescriptionBusinessDmn.Instance.presTypeCode = rsp.zycf ? "2" : "1";
                    JiangSuMiAuditPrescriptionBusinessDmn.Instance.mCAType = rsp.mCAType;
                }
                if (rsp.pharmCaList != null && rsp.pharmCaList.Count > 0)
                {
                    ConsultBusinessDmn.Instance.pharmCaList = rsp.pharmCaList;
                }
                // Candidate pharmacists come from the response and are later passed to the
                // dispatcher login by GetConsultSdkLoginParam.
                this.prescriptionCheckData.Accounts = rsp.optionPharms;

                rtn = rsp.status;
                reason = rsp.reason;
                isChinesePres = rsp.zycf;
            }
            return rtn;
        }

        /// <summary>
        /// 驻店药师审核处方单
        /// </summary>
        private void CheckRecipeButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the verdict; status 2 means not passed and needs a reason,
            // and cancelling the reason dialog aborts without saving.
            int status = Convert.ToInt32((sender as Button).Tag);
            string reason = null;
            //不通过
            if (status == 2 && !ChooseNoPassReason(ref reason))
            {
                return;
            }
            var param = GetSaveLocalPharmAuditParam(status, reason);
            Result<object, SavaLocalPharmAuditData> rsp = new Result<object, SavaLocalPharmAuditData>();
            var rtn = APPMWebService.Instance.SaveLocalPharmAudit(param, ref rsp);
            // On success the saved verdict is shown and the countdown can start.
            if (rtn == 0)//审核成功
            {
                OnLocalPharmAuditSuccess(status, reason);
                return;
            }
            else
            {
                PelveNo.Instance.WriteLog($"保存驻店药师审方结果失败,{rtn}");
                string message = !string.IsNullOrEmpty(rsp?.msg) ? rsp.msg : "保存审核结果失败";
                PromptWindow4.Instance2.SetPromptText(message, true);
                //检查审方状态
                if (rsp?.resultObject != null)
                {
                    status = rsp.resultObject.status;
                    reason = rsp.resultObject.reason;
                    OnLocalPharmAuditSuccess(status, reason);
                    return;

                }
            }
        }

        /// <summary>
        /// Builds the save request from the verdict and the logged-in pharmacist account. The
        /// prescription id and code come from prescriptionCheckData for retrials, and from the
        /// global task and ConsultBusinessDmn otherwise.
        /// </summary>
        private LORVETRO.Trade.APPMWebService.Entries.RequestEntry.SavaLocalPharmAudit GetSaveLocalPharmAuditParam(int status, string reason)
        {
            SavaLocalPharmAudit param = new SavaLocalPharmAudit();
            param.status = status;
            param.reason = reason;
            param.acount = this.localPharmAccount;
            if (isRetrial)
            {
                param.busiId = this.prescriptionCheckData.BusiId;
                param.code = prescriptionCheckData.Code;
            }
            else
            {
                param.busiId = DradaRio.Prescription.PrescriptionData.Instance.TaskLongId;
                param.code = ConsultBusinessDmn.Instance.code;
            }
            return param;
        }

        /// <summary>
        /// 选择不通过原因
        /// </summary>
        /// <param name="nopassReason"></param>
        private bool ChooseNoPassReason(ref string nopassReason)
        {
            // Shows the reason dialog modally. It returns true only if the dialog result is true,
            // and the reason may still be null if no node was submitted.
            var noPassReason = new LORVETRO.UI.View.Views.Prescription.ChooseNoPassReasonWindow();
            string reason = null;
            noPassReason.SubmitReasonCallBack += node => reason = node?.Reason;
            bool rtn = noPassReason.ShowDialog() == true;
            nopassReason = reason;
            return rtn;
        }

        /// <summary>
        /// Shows a final local-audit result. The reason is drawn in red by default. A pass (status
        /// 1) clears the reason, switches to green and shows the dispenser button. StartTimer then
        /// marks the review finished.
        /// </summary>
        private void OnLocalPharmAuditSuccess(int auditStatus, string noPassReason)
        {
            string auditResult = GetAutitStatusStr(auditStatus);
            string resultReason = noPassReason;
            var reasonColor = Color.FromRgb(0xF1, 0x53, 0x53);
            if (1 == auditStatus)
            {
                resultReason = "";
                reasonColor = Color.FromRgb(0x08, 0xA7, 0x53);
                SetDispenserBtnVisibility(Visibility.Visible);
            }
            ShowLocalAuditResult(auditResult, resultReason, reasonColor);
            StartTimer();
        }

        /// <summary>
        /// Maps statuses 1, 2, 100 and 200 to display text; any other value gets an unknown-status
        /// label.
        /// </summary>
        private string GetAutitStatusStr(int auditStatus)
        {
            if (1 == auditStatus)
                return "审核通过";
            if (2 == auditStatus)
                return "审核不通过";
            if (100 == auditStatus)
                return "处方数据受限,不能审方";
            if (200 == auditStatus)
                return "处方没有药品";
            return "未知审核状态";

        }

        /// <summary>
        /// Writes the result into both the title and the result label. The reason row is collapsed
        /// when the reason is null or whitespace. The bind grid is hidden so only the result panels
        /// show.
        /// </summary>
        private void ShowLocalAuditResult(string auditStatus, string noPassReason, Color reasonColor)
        {
            this.title.Text = this.check_result.Text = auditStatus;
            this.check_result.Foreground = new SolidColorBrush(reasonColor);
            this.check_reason_text.Text = noPassReason;
            this.check_reason.Visibility = string.IsNullOrEmpty(noPassReason?.Trim()) ? Visibility.Collapsed : Visibility.Visible;
            this.checkingSuccessPanel.Visibility = Visibility.Visible;
            this.checkingGrid.Visibility = Visibility.Visible;
            this.localCheckRecipeGrid.Visibility = Visibility.Visible;
            //审核成功
            this.bindRecipeGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the dispenser dialog modally and keeps it in dw so hiding this window closes it.
        /// The id source follows isRetrial, as in GetSaveLocalPharmAuditParam.
        /// </summary>
        private void dispenser_Click(object sender, RoutedEventArgs e)
        {
            this.dw = new LORVETRO.UI.View.Views.DispenserWindow();
            if (this.isRetrial)
            {
                this.dw.busiId = this.prescriptionCheckData.BusiId;
                this.dw.code = prescriptionCheckData.Code;
            }
            else
            {
                this.dw.code = ConsultBusinessDmn.Instance.code;
                this.dw.busiId = DradaRio.Prescription.PrescriptionData.Instance.TaskLongId;
            }
            this.dw.ShowDialog();
        }

        /// <summary>
        /// Runs on a background thread started by RetrialStart or LoginDispacherServerAsync. The
        /// region list is replaced with the single configured KRegionId before logging in. UI
        /// updates are posted to the dispatcher because this thread must not touch controls.
        /// </summary>
        private void LoginDispacherServer()
        {
            StoreInfoDmn.Instance.RegionId = new List<string>();
            StoreInfoDmn.Instance.RegionId.Add(SystemParasContainer.Instance["KRegionId"].ToString());

            ConsultSdkLoginParam loginParam = GetConsultSdkLoginParam();
            // A -1 return counts as login failure. It posts StartTimer and a failure message;
            // other return values are treated as a successful login.
            if (ConsultSdk.CustomLogin(
                loginParam.ServerIp, loginParam.ServerPort, loginParam.StoreName, RequestCachData.Instance.MacId, AppConfigSetting.GetValue("storeID"),
                loginParam.FindDoctorType, loginParam.Accounts, 0, loginParam.PrescriptionChecking, loginParam.BusiId, loginParam.JsonData,
                RequestCachData.Instance.flavor, ZenlaviaConsultSdk.callback, (IntPtr)0, true) == -1)
            {
                PelveNo.Instance.WriteLog("登录调度失败");
                PelveNo.Instance.WriteLog("PrescriptionCheckingWindow LoginDispacherServer 登录调度失败");
                this.Dispatcher.BeginInvoke((Action)delegate
                {
                    StartTimer();
                    setPrecriptionTextEx("登录后台服务失败", PharmacistEvent.CE_NONE, 0);
                }, DispatcherPriority.Normal);
            }
            // Posted after the failure message at the same priority, so it runs after it. It
            // always stops any running countdown and clears Tips, whether login succeeded or
            // failed.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                if (dTimer.IsEnabled)
                {
                    dTimer.Stop();
                }
                this.Tips.Text = "";
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Builds the dispatcher login parameters from configuration and prescriptionCheckData, and
        /// stores the prescription URL in the global PrescriptionData.
        /// </summary>
        private ConsultSdkLoginParam GetConsultSdkLoginParam()
        {
            var param = new ConsultSdkLoginParam();
            param.BusiId = (int)this.prescriptionCheckData.BusiId;
            param.ServerIp = AppConfigSetting.GetValue("NewDispatcherServerIP");
            param.ServerPort = int.Parse(AppConfigSetting.GetValue("NewDispatcherServerPort"));
            param.StoreName = AppConfigSetting.GetValue("storeName");
            param.Accounts = prescriptionCheckData.Accounts;
            param.FindDoctorType = 7; //1027聊天类型 7审方(互联网)
            param.PrescriptionChecking = 1;
            DradaRio.Prescription.PrescriptionData.Instance.presUrl = prescriptionCheckData?.Url;

            int tempInsuranceType = ConsultBusinessDmn.Instance.mInsuranceType;
            int tempBusiWeight = ConsultBusinessDmn.Instance.busiWeight;
            // For JiangSuYiBao, BusiId goes to 0 and the checking type to 7. Insurance type and
            // business weight are overridden only while the JSON is built, then restored below, so
            // other code sees the values from before the call.
            if (prescriptionCheckData?.prescriptionCheckType == LORVETRO.UI.View.Mode.PrescriptionCheckType.JiangSuYiBao)//江苏医保处方单
            {
                param.BusiId = 0;
                param.PrescriptionChecking = 7;//处方类型(7:江苏医保处方单)
                ConsultBusinessDmn.Instance.mInsuranceType = 2;
                ConsultBusinessDmn.Instance.busiWeight = 40;
                param.JsonData = BusinessDealMng.Instance.GetJsonStr(EntryType.CONSULT_T186_REQ186);

            }
            else
            {
                param.JsonData = BusinessDealMng.Instance.GetJsonStr(EntryType.NONE);
            }
            ConsultBusinessDmn.Instance.busiWeight = tempBusiWeight;
            ConsultBusinessDmn.Instance.mInsuranceType = tempInsuranceType;
            return param;
        }
        /// <summary>
        /// Collects the accounts of all online pharmacists. It returns null on a nonzero result or
        /// a null list, and an empty list when none are online.
        /// </summary>
        private List<string> GetElectDrug()
        {
            List<DoctorStatus> rsp = null;
            int rtv = APPMWebService.Instance.GetOnlineDoctorInfo(new getAllDoctorStatusReq()
            {
                type = 0
            }, ref rsp);
            if (rtv != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("获取药师状态失败, errorCode:{0}", rtv));
                return null;
            }
            else if (rsp == null)
            {
                return null;
            }
            List<string> ds = new List<string>();
            foreach (DoctorStatus doctorStatus in rsp)
            {
                ds.Add(doctorStatus.account);
            }
            return ds;
        }

        /// <summary>
        /// Arms the five-second close-button reveal unless it is already running.
        /// </summary>
        public void SetWaitTimer()
        {
            if (!this.dTimerShowCloseBtn.IsEnabled)
            {
                this.dTimerShowCloseBtn.Start();
            }
        }

        public void CloseWaitTimer()
        {
            if (this.dTimerShowCloseBtn.IsEnabled)
            {
                this.dTimerShowCloseBtn.Stop();
            }
        }

        /// <summary>
        /// Despite its name, it does not start the countdown. If the countdown is already running
        /// it does nothing. Otherwise it starts the bind/QR delay for non-retrial reviews, cancels
        /// the pending close-button timer, shows the close button and sets isFinished so
        /// StartCountdown can proceed.
        /// </summary>
        public void StartTimer()
        {
            if (this.dTimer.IsEnabled)
            {
                return;
            }
            if (!this.isRetrial)
                displayTimer.Start();//绑定成功后 等待5s再显示关注微信窗口
            if (this.dTimerShowCloseBtn.IsEnabled)
            {
                this.dTimerShowCloseBtn.Stop();
            }
            this.CloseBtn.Visibility = Visibility.Visible;
            this.isFinished = true;
        }

        /// <summary>
        /// Starts only after StartTimer has marked the review finished and only if no countdown is
        /// running; each start resets it to 60.
        /// </summary>
        public void StartCountdown()
        {
            if (this.isFinished && !this.dTimer.IsEnabled)
            {
                this.countdown = 60;
                this.dTimer.Start();
            }
        }

        /// <summary>
        /// Stops a running countdown and blanks its three text fields; it does nothing if none is
        /// running.
        /// </summary>
        public void StopCountdown()
        {
            if (this.dTimer.IsEnabled)
            {
                this.dTimer.Stop();
                this.Tips.Text = this.tips_checking.Text = this.countdownText.Text = string.Empty;
            }
        }

        /// <summary>
        /// Posts ActuralClear onto the window's dispatcher so the teardown runs on the UI thread.
        /// </summary>
        public void Clear()
        {
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                this.ActuralClear();
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Null or empty URLs are ignored; anything else must be an absolute URI for the browser
        /// control to navigate to.
        /// </summary>
        public void InitPrescriptionUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            Uri resKey = new Uri(url);
            this.WebContain.Navigate(resKey);
        }

        /// <summary>
        /// The state is always recorded, even when the text is locked. When canModifyText is false
        /// the method stops before text, colour and title change, so a shown final result is not
        /// overwritten by later events. Colour 0 is dark grey, 1 green and 2 red. Colour 1 leaves
        /// the title alone so callers can set their own pass title.
        /// </summary>
        public void setPrecriptionTextEx(string text, PharmacistEvent state, int color = 0)//0 黑色 1 绿色 2 红色
        {
            this.state = state;
            if (canModifyText)
            {
                this.PrescriptionText.Text = text;
            }
            else
            {
                return;
            }
            if (color == 0)
            {
                this.PrescriptionText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 85, 85));
            }
            else if (color == 1)
            {
                this.PrescriptionText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 83, 211, 126));
            }
            else
            {
                this.PrescriptionText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 93, 93));
            }
            if (color != 1)
            {
                this.title.Text = text;
            }
        }

        /// <summary>
        /// Passing false locks the status text, as PrescriptCheck does once a result is shown; the
        /// retrial button is hidden either way.
        /// </summary>
        public void setModifyText(bool flag)
        {
            this.canModifyText = flag;
            this.ReTrialBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// An invalid image URI is logged and the avatar left unchanged; the name and level are
        /// still shown.
        /// </summary>
        public void setDetail(DradaRio.Drug.DrugInfo info)
        {
            try
            {
                this.DruggistImage.Source = new BitmapImage(new Uri(info.Image), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("头像地址错误", e);
            }
            this.DruggistName.Text = info.Name;
            this.DruggistDescribe.Text = info.DrugLevel;
        }

        /// <summary>
        /// Starts a remote retrial. ResetInfo clears isRetrial, so it is set again afterwards.
        /// DrugType becomes 1 for a Chinese-medicine prescription and 0 otherwise before the
        /// background dispatcher login reads the data. Exceptions are logged rather than thrown.
        /// </summary>
        public void RetrialStart(LORVETRO.UI.View.Mode.PrescriptionCheckData data, bool isChinesePres)
        {
            PelveNo.Instance.WriteLog("PrescriptionCheckingWindow RetrialStart()");
            try
            {
                if (data != null)
                {
                    this.prescriptionCheckData = data;
                }
                this.ResetInfo();
                this.PrescriptionText.Text = "";
                this.InitPrescriptionUrl(data?.Url);
                this.isRetrial = true;
                DradaRio.Prescription.PrescriptionData.Instance.DrugType = isChinesePres ? 1 : 0;
                new Thread(LoginDispacherServer) { IsBackground = true }.Start();

            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("PrescriptionCheckingWindow RetrialStart() ", e);
            }
        }

        public void SendPCUrl()
        {
            PelveNo.Instance.WriteLog($"PrescriptionCheckingWindow SendPCUrl ConsultSdk.CustomSendFileParam url={prescriptionCheckData?.Url}");
            // Sends the prescription URL to the dispatcher session; ConsultSdkCallback calls this
            // once the pharmacist accepts the task.
            int rtn = ConsultSdk.CustomSendFileParam(prescriptionCheckData?.Url);
            PelveNo.Instance.WriteLog($"PrescriptionCheckingWindow SendPCUrl ConsultSdk.CustomSendFileParam result={rtn}");
        }

        /// <summary>
        /// Clears the window for a new review: it resets the flags (setting closed to false so
        /// ActuralClear will work again), the texts, the bind panels and the pharmacist details.
        /// </summary>
        public void ResetInfo()
        {
            this.title.Text = "药师正在为您审核处方";
            this.isFinished = this.isRetrial = this.closed = false;
            this.phone.Text = this.WebTips.Text = string.Empty;
            this.bindRecipeGrid.Visibility = Visibility.Hidden;
            this.bindSuccess.Visibility = Visibility.Hidden;
            this.fenrelio.Visibility = Visibility.Hidden;

            //是否开启本地药师审核 用户未点击远程药师申请审方
            if (SystemParasContainer.Instance["kLocalPharmCheck"] == 1 && !isUserChooseRemotePhar && prescriptionCheckData.prescriptionCheckType != LORVETRO.UI.View.Mode.PrescriptionCheckType.JiangSuYiBao)
            {
                this.localCheckRecipeGrid.Visibility = Visibility.Visible;
                this.checkingSuccessPanel.Visibility = Visibility.Hidden;
                this.checkingGrid.Visibility = Visibility.Hidden;
                canModifyText = false;
            }
            else
            {
                this.localCheckRecipeGrid.Visibility = Visibility.Hidden;
                canModifyText = true;
            }

            this.CloseBtn.Visibility = Visibility.Visible;
            this.state = PharmacistEvent.CE_NONE;
            this.Tips.Text = "";
            this.DruggistImage.Source = null;
            this.DruggistName.Text = "";
            this.DruggistDescribe.Text = "";
        }

        /// <summary>
        /// 独立的本地药师审核界面 审核
        /// </summary>
        public void LocalPharmRetrial(LORVETRO.UI.View.Mode.PrescriptionCheckData data)
        {
            PelveNo.Instance.WriteLog("PrescriptionCheckingWindow LocalPharmRetrial()");
            try
            {
                if (data != null)
                {
                    this.prescriptionCheckData = data;
                }
                this.ResetInfo();
                this.InitPrescriptionUrl(prescriptionCheckData.Url);
                this.isRetrial = true;
                this.ReTrialBtn.Visibility = Visibility.Hidden;
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("PrescriptionCheckingWindow LocalPharmRetrial()", e);
            }
        }

        /// <summary>
        /// Removing before adding keeps one subscription if this is called repeatedly; video starts
        /// with it.
        /// </summary>
        public void RegistrationEvent()
        {
            ConsultBussinessControl.Instance.ConsultSdkCallback -= this.ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += this.ConsultSdkCallback;
            this.StartVideo();
            this.ReTrialBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Counterpart of RegistrationEvent, called from ActuralClear: it stops SDK event delivery
        /// to this window and stops the video.
        /// </summary>
        public void UnregisterEvent()
        {
            if (this.InRecipeCheck)
            {
                this.InRecipeCheck = false;
            }
            ConsultBussinessControl.Instance.ConsultSdkCallback -= this.ConsultSdkCallback;
            this.StopVideo();
        }

        /// <summary>
        /// SDK events are handled on the window's dispatcher so controls are touched only from the
        /// UI thread; each branch maps one PharmacistEvent to text, retrial button and finish
        /// state.
        /// </summary>
        public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                if (callbackData.PEvent == PharmacistEvent.CE_NONE)
                {
                    this.InRecipeCheck = true;
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_NO_ONLINE)
                {
                    this.InRecipeCheck = false;
                    this.ReTrialBtn.Visibility = Visibility.Visible;
                    this.setPrecriptionTextEx("执业药师不在线", callbackData.PEvent);
                    this.StartTimer();
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_NO_CONSULT)
                {
                    // While queued, the event's integer is the queue position shown to the user.
                    this.setPrecriptionTextEx(string.Format("当前排在第{0}位", callbackData.int_val), callbackData.PEvent);
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_MATCH_SUCCEED)
                {
                    // The event's string is the matched pharmacist's account. Details come from
                    // DoctorDmn's lookup, or from the web service when that yields nothing, and
                    // are forwarded to DrugPicWindow.kPCWin. Nothing is shown if kPCWin is null.
                    string jobNumber = callbackData.string_val;
                    PelveNo.Instance.WriteLog("审方步骤，收到调度服务信息，类型：PharmacistEvent.CE_MATCH_SUCCEED，药师账号:" + jobNumber);
                    if (DrugPicWindow.kPCWin != null)
                    {
                        DradaRio.DoctorInfo doctor;
                        DradaRio.Doctor.DoctorDmn.Instance.GetDrugDetail(jobNumber, out doctor);
                        if (doctor != null)
                        {
                            DradaRio.Drug.DrugInfo drugInfo = new DradaRio.Drug.DrugInfo();
                            drugInfo.Account = doctor.account;
                            drugInfo.Name = doctor.fullName;
                            drugInfo.Image = doctor.avatar;
                            drugInfo.DrugLevel = doctor.title;
                            drugInfo.Abstract = doctor.profile;
                            drugInfo.Specialty = doctor.profession;
                            drugInfo.CNName = doctor.cnName;
                            DrugPicWindow.kPCWin.setDetail(drugInfo);
                        }
                        else
                        {
                            List<DradaRio.DoctorInfo> doctors = null;
                            List<string> accounts = new List<string>();
                            accounts.Add(jobNumber);
                            DradaRio.Service.APPMWebService.Instance.GetDoctorsDetails<DradaRio.DoctorInfo>(accounts, ref doctors);
                            if (doctors != null && doctors.Count > 0)
                            {
                                DradaRio.DoctorInfo doctor2 = doctors[0];
                                DradaRio.Drug.DrugInfo drugInfo = new DradaRio.Drug.DrugInfo();
                                drugInfo.Account = doctor2.account;
                                drugInfo.Name = doctor2.fullName;
                                drugInfo.Image = doctor2.avatar;
                                drugInfo.DrugLevel = doctor2.title;
                                drugInfo.Abstract = doctor2.profile;
                                drugInfo.Specialty = doctor2.profession;
                                drugInfo.CNName = doctor2.cnName;
                                DrugPicWindow.kPCWin.setDetail(drugInfo);
                            }
                        }
                        DrugPicWindow.kPCWin.setPrecriptionTextEx("等待执业药师进行审方", callbackData.PEvent);
                    }
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_DRUGGIST_RECV_TASK)
                {
                    PelveNo.Instance.WriteLog("审方步骤，收到调度服务信息，类型：PharmacistEvent.CE_DRUGGIST_RECV_TASK，药师已经接收业务");
                    this.setPrecriptionTextEx("药剂师正在审方", callbackData.PEvent);
                    // Once the pharmacist accepts the task, the prescription URL is sent so it can
                    // be reviewed.
                    this.SendPCUrl();
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_TASK_OVER)
                {
                    if (this.InRecipeCheck)
                    {
                        this.InRecipeCheck = false;
                    }
                    this.setPrecriptionTextEx("审方已结束", callbackData.PEvent);
                    this.StartTimer();
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_NOT_ONLINE)
                {
                    if (this.InRecipeCheck)
                    {
                        this.InRecipeCheck = false;
                        this.ReTrialBtn.Visibility = Visibility.Visible;
                    }
                    this.setPrecriptionTextEx("执业药师已离线", callbackData.PEvent);
                    this.StartTimer();
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_CHAT_DISCONNECTED)
                {
                    // The disconnect text and retrial button appear only if the review had started
                    // (CE_NONE seen); the window is marked finished either way.
                    if (this.InRecipeCheck)
                    {
                        this.InRecipeCheck = false;
                        this.ReTrialBtn.Visibility = Visibility.Visible;
                        this.setPrecriptionTextEx("与服务的连接已断开", callbackData.PEvent);
                    }
                    this.StartTimer();
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_BUS_TIMEOUT)
                {
                    this.InRecipeCheck = false;
                    this.ReTrialBtn.Visibility = Visibility.Visible;
                    this.setPrecriptionTextEx("执业药师离开", callbackData.PEvent);
                    this.StartTimer();
                }
                else if (callbackData.PEvent == PharmacistEvent.CE_SET_BUS_STATUS)
                {
                    // The string is '|'-separated with at least three fields. The third is the
                    // verdict ("1" means pass) and an optional fourth is the failure reason:
                    // "a|b|1" passes, "a|b|2|r" fails with reason r. Fewer than three fields are
                    // logged and ignored.
                    string value = callbackData.string_val;
                    string[] arr = value.Split('|');
                    if (arr.Length < 3)
                    {
                        PelveNo.Instance.WriteLog(string.Format("value:{0}, format error", value));
                        return;
                    }
                    string noPassText = arr.Length > 3 ? arr[3] : null;
                    this.CloseBtn.Visibility = Visibility.Visible;
                    if (arr[2] == "1")
                    {
                        this.setPrecriptionTextEx("审方通过", callbackData.PEvent, 1);
                        this.title.Text = "审核通过！请店员查看帮助买药。";
                        this.SetDispenserBtnVisibility(Visibility.Visible);
                        this.setModifyText(false);
                        this.StartTimer();
                    }
                    else
                    {
                        this.setPrecriptionTextEx(string.Format("审方不通过：{0}", noPassText), callbackData.PEvent, 2);
                        this.setModifyText(false);
                        this.StartTimer();
                    }
                    // PrescriptCheck then applies the same outcome. Since text is already locked,
                    // its setPrecriptionTextEx call only records the state, while its title,
                    // dispenser and timer steps run again.
                    if (arr[2] == "1")
                    {
                        this.PrescriptCheck(true, "", callbackData.PEvent);
                        return;
                    }
                    string reason = "审方不通过";
                    if (noPassText != null)
                    {
                        reason += noPassText;
                    }
                    this.PrescriptCheck(false, reason, callbackData.PEvent);
                }
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Shows a final remote result: a pass in green with the dispenser button, a failure in red
        /// with the reason. Either way it locks the text against later events and marks the review
        /// finished.
        /// </summary>
        public void PrescriptCheck(bool result, string reason, PharmacistEvent state)
        {
            if (result)
            {
                this.setPrecriptionTextEx("审方通过", state, 1);
                this.title.Text = "审核通过！请店员查看帮助买药。";
                this.SetDispenserBtnVisibility(Visibility.Visible);
                this.setModifyText(false);
                this.StartTimer();
            }
            else
            {
                this.setPrecriptionTextEx(reason, state, 2);
                this.setModifyText(false);
                this.StartTimer();
            }
        }

        /// <summary>
        /// Video is stopped when the window unloads, as well as in UnregisterEvent.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.StopVideo();
        }

        public void StartVideo()
        {
            this.consultVideoControl.Start();
        }

        public void StopVideo()
        {
            this.consultVideoControl.Stop();
        }

        /// <summary>
        /// JiangSuYiBao prescriptions never show the dispenser button, whatever visibility is
        /// requested.
        /// </summary>
        public void SetDispenserBtnVisibility(Visibility visibility)
        {
            if(prescriptionCheckData?.prescriptionCheckType == LORVETRO.UI.View.Mode.PrescriptionCheckType.JiangSuYiBao)
            {
                visibility = Visibility.Collapsed;
            }
            this.dispenser.Visibility = visibility;
        }

        public void SetTitle(string str)
        {
            this.title_recipe.Text = str;
        }

        private void RemoteAuditReqBtn_Click(object sender, RoutedEventArgs e)
        {
            // The remote-review button takes the same path as the picker's remote callback.
            SwitchToRemoteCheck();
        }
    }
}
