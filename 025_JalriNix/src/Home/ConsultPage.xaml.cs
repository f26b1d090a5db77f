/*
 * Runs the video-consultation step of a kiosk flow. InitResource resets the page, subscribes to
 * SDK callbacks and messenger tokens, and checks for a camera. Page_Loaded builds the progress bar
 * and starts a background chain that may open the WebSocket binding and then logs into the
 * dispatch server. SDK events are handled one at a time on the UI dispatcher. They drive the
 * stages from matching and queueing, through service start and the UDP link, to StartTalk and the
 * end of the consultation. Ending closes the SDK, may show a doctor rating, then polls signature
 * status or starts the prescription audit before leaving the step. Static flags such as kTaskId,
 * kInTask, RecvTask and IsStartTask are shared with other pages through MainWindow.kConsultPage
 * and ConsultBusinessDmn.
 */
using BriviNex.Manager;
using BriviNex.VisualCall;
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Device.VideoSdk;
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Drug;
using DradaRio.Prescription;
using DradaRio.Store;
using DradaRio.SysPara;
using DradaRio.User;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using JalriNix.Common;
using JalriNix.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WebSocketSharp;

namespace JalriNix.Home
{
    /// <summary>
    /// ConsultPage.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultPage : StepNodeBase
    {
        /// <summary>
        /// Set in StartTalk only when kInTask is still false, so a second StartTalk in the same
        /// consultation keeps the original start and the shown duration keeps running from it.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Recomputed on every duration tick. It is read by the rating window and saved to the
        /// "durationTimeSpan" flow resource by StopTiming, so it holds the last ticked value even
        /// after the timer stops.
        /// </summary>
        private TimeSpan consultDuration;
        /// <summary>
        /// Created lazily by StartTiming and then reused; the Tick handler is attached only once,
        /// when the timer is first created.
        /// </summary>
        private DispatcherTimer ConsultDurationTimer;
        private ConsultPageVM vm;
        /// <summary>
        /// Read once in the constructor from app config. QuickRecipe logs in with these values,
        /// while LoginDispatchServer reads "storeID" from config again.
        /// </summary>
        private string storeId, storeName;

        /// <summary>
        /// Becomes true only through SetWait(true) when neither quick recipe nor a match change is
        /// active. QuickRecipe does nothing unless this is true, and ShowQrcode uses it to choose
        /// between the quick-recipe offer and the pickup code.
        /// </summary>
        public bool IsWait;
        /// <summary>
        /// Cleared by StartConsult and set by CE_MATCH_CHANGE. While true, SetWait(true) no longer
        /// sets IsWait, and DisplayNotice shows the wait notice even during a quick recipe.
        /// </summary>
        public bool IsMatchChange;
        /// <summary>
        /// Polls signature status every 6 seconds on a thread-pool thread after the consultation
        /// ends; it is disposed on success or in ClearResource.
        /// </summary>
        private System.Threading.Timer getSignatureStatusTimer;
        /// <summary>
        /// 0 or 1, swapped with Interlocked so that when several timer ticks overlap, only the
        /// first tick that sees a signature goes on to StartPrescription.
        /// </summary>
        private int signatureHandled;
        /// <summary>
        /// Guards ProgressInit so the progress list and dispatch login are built once per
        /// InitResource; InitResource sets it back to false.
        /// </summary>
        private bool isInitProgress = false;
        /// <summary>
        /// Holds the SDK task id taken from CE_SERVICE_START; IsSignature sends it as the
        /// businessId.
        /// </summary>
        private static long _kTaskId;
        /// <summary>
        /// The setter stores the value at once but copies it to PrescriptionData.TaskId through a
        /// BeginInvoke on MainWindow.kConsultPage, so that copy happens later on the UI thread and
        /// needs kConsultPage to be set.
        /// </summary>
        public static long kTaskId
        {
            get { return _kTaskId; }
            set
            {
                _kTaskId = value;
                MainWindow.kConsultPage.Dispatcher.BeginInvoke(new Action(() => { PrescriptionData.Instance.TaskId = _kTaskId.ToString(); }));
            }
        }
        /// <summary>
        /// Backed by ConsultBusinessDmn so other components see the same flag. Setting true posts a
        /// UI update that enables UploadBtn unless uploads are disabled and closes the QR popup if
        /// the button-mode grid is showing. Setting false only stores the value.
        /// </summary>
        public static bool kInTask
        {
            get { return ConsultBusinessDmn.Instance.kInTask; }
            set
            {
                ConsultBusinessDmn.Instance.kInTask = value;
                if (ConsultBusinessDmn.Instance.kInTask)
                {
                    MainWindow.kConsultPage.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MainWindow.kConsultPage.UploadBtn.IsEnabled = !MainWindow.kConsultPage.IsNoUploadImageWhenConsult;//开始咨询才能上传处方,配置为不可上传图片不允许上传图片
                        if (MainWindow.kConsultPage.ButtonModePopupGrid.Visibility == System.Windows.Visibility.Visible)
                        {
                            MainWindow.kConsultPage.qrcodePopup.IsOpen = false;
                        }
                    }));
                }
            }
        }
        /// <summary>
        /// Becomes true only after the channel is joined on CE_SERVICE_START. It is cleared on
        /// CE_INSTANCE_END and in ClearResource. StartTalk refuses to open audio and video while it
        /// is false.
        /// </summary>
        private static bool recvTask = false;
        public static bool RecvTask
        {
            get { return ConsultPage.recvTask; }
            set { ConsultPage.recvTask = value; }
        }
        public static ReaderWriterLockSlim ReadWriteLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Becomes true once StartTalk succeeds and is reset in InitResource. It decides EndTask's
        /// branch and whether the connection timeout and CE_INSTANCE_END show a failure prompt.
        /// </summary>
        private static bool isStartTask;
        public static bool IsStartTask
        {
            get { return isStartTask; }
            set { isStartTask = value; }
        }
        /// <summary>
        /// Set after a quick-recipe login succeeds, whether from QuickRecipe or from SDK type 1 in
        /// LoginDispatchServer. While set, ShowQrcode closes the popup instead of offering quick
        /// recipe again.
        /// </summary>
        public bool IsQuickRecipeOver = false;
        /// <summary>
        /// Set only by the End button and reset in InitResource. It suppresses the offline,
        /// disconnect and "left" prompts, and makes EndTask return to the previous step instead of
        /// going home after 30 seconds.
        /// </summary>
        private bool isUserClose;
        public bool IsUserClose
        {
            get { return isUserClose; }
            set { isUserClose = value; }
        }
        /// <summary>
        /// Set true by InitResource and cleared by the first terminal prompt (offline, disconnect,
        /// left, match failed, instance end), so later events in the same session don't stack more
        /// popups.
        /// </summary>
        private bool isPrompt;
        public bool IsPrompt
        {
            get { return isPrompt; }
            set { isPrompt = value; }
        }

        /// <summary>
        /// Seconds left before the connection timeout. Each tick decrements it first and then tests
        /// for &lt; 0, so from 120 the timeout fires on the 121st one-second tick.
        /// StopConnectionTimeOutCount restores 120.
        /// </summary>
        private int TimeOutCount = 120;
        /// <summary>
        /// Static so it carries over between page instances. It is filled from the LastBusiId flow
        /// resource, passed in the dept_id slot of CustomLogin, and reset to 0 after a successful
        /// login.
        /// </summary>
        public static int LastConsultBusiId = 0;

        /// <summary>
        /// The ad properties delegate to the ConsultADPlayMananger singleton, so ad state such as a
        /// manual close is shared with whatever else uses that manager.
        /// </summary>
        public IConsultADPlay ConsultADPlay { get { return ConsultADPlayMananger.Instance.ConsultADPlayer; } }

        public bool IsManualCloseAd
        {
            get { return ConsultADPlayMananger.Instance.IsManualCloseAd; }
            set { ConsultADPlayMananger.Instance.IsManualCloseAd = value; }
        }
        public bool IsADPlay//是否正在播放广告
        {
            get { return ConsultADPlayMananger.Instance.IsADPlay; }
            set { ConsultADPlayMananger.Instance.IsADPlay = value; }
        }

        /// <summary>
        /// The integer flow flags share one pattern. A missing resource gives 0, and so does a
        /// non-numeric one, because int.TryParse writes 0 to its out argument when it fails.
        /// </summary>
        public int IsPrescriptionCheck
        {
            get
            {
                int res = 0;
                object val = GetFlowResource("IsPrescriptionCheck");
                if (val != null) int.TryParse(val.ToString(), out res);
                return res;
            }
        }
        public int IsStartTaskOnNext
        {
            get
            {
                int res = 0;
                object val = GetFlowResource("IsStartTaskOnNext");
                if (val != null) int.TryParse(val.ToString(), out res);
                return res;
            }
        }
        public int IsStartConsultWithQuickRecipe
        {
            get
            {
                int res = 0;
                object val = GetFlowResource("IsStartConsultWithQuickRecipe");
                if (val != null) int.TryParse(val.ToString(), out res);
                return res;
            }
        }
        public int ReconnectDoctorType
        {
            get
            {
                // Defaults to 1 only when the resource is absent. A present but non-numeric value
                // makes TryParse overwrite res with 0, so for example "x" yields 0 rather than 1.
                int res = 1;
                object val = GetFlowResource("IsReconnectDoctor");
                if (val != null) int.TryParse(val.ToString(), out res);
                return res;
            }

        }
        public int DeptSelectId
        {
            get
            {
                // The value matters only as a sign. Above 0 makes InitResource take dept_id from
                // the doctor's supDpmtId, and QuickRecipe keeps dept_id in the dispatch JSON
                // instead of stripping it.
                int res = 0;
                object val = GetFlowResource("dept_selectId");
                if (val != null) int.TryParse(val.ToString(), out res);
                return res;
            }
        }

        public long LastBusiId
        {
            get
            {
                // Parsed as long but cast to int in LoginDispatchServer; values above int.MaxValue
                // wrap when cast.
                long res = 0;
                object val = GetFlowResource("LastBusiId");
                if (val != null) long.TryParse(val.ToString(), out res);
                return res;
            }
        }
        public string OpenId
        {
            get
            {
                string res = "";
                object val = GetFlowResource("OpenId");
                // A direct cast: the resource must be a string, otherwise the cast throws
                // InvalidCastException to the caller.
                if (val != null) res = (string)val;
                return res;
            }
        }
        public bool IsNoSelectDrugWhenConsult
        {
            get
            {
                int res = 0;
                object val = GetFlowResource("IsNoSelectDrugWhenConsult");
                if (val != null) int.TryParse(val.ToString(), out res);
                // Any nonzero number counts as true, for example "2" or "-1"; only 0 or an
                // unparsable value gives false.
                return res != 0;
            }
        }
        public bool IsNoUploadImageWhenConsult
        {
            get
            {
                int res = 0;
                object val = GetFlowResource("IsNoUploadImageWhenConsult");
                if (val != null) int.TryParse(val.ToString(), out res);
                // Same rule as the flag above: any nonzero value disables image upload, which the
                // kInTask setter applies to UploadBtn.
                return res != 0;
            }
        }
        /// <summary>
        /// 身份证年龄优先取值逻辑，0=不优先（证件为准），1=优先（业务员）
        /// </summary>
        public bool IsIDNumberAgeNotPreferred
        {
            get
            {
                int res = 0;
                object val = GetFlowResource("IsIDNumberAgeNotPreferred");
                if (val != null) int.TryParse(val.ToString(), out res);
                // Only exactly 1 yields true; "2" yields false. InitResource copies the value to
                // ConsultBusinessDmn for later use.
                return res == 1;
            }
        }
        public bool IsQuickRecipe;
        private DispatcherTimer BackWhenConnectionTimeOutTimer;
        public LORVETRO.Device.VideoSdk.IOutConsultInterface ConsultController;
        public int DisconnectedReason = 0;

        private LORVETRO.UI.View.Views.Home.ChooseDrugWindow chooseDrugWnd;
        public LORVETRO.UI.View.Views.Home.ChooseDrugWindow ChooseDrugWnd
        {
            get { return chooseDrugWnd; }
        }

        /// <summary>
        /// 获取sdk呼叫医生类型
        /// </summary>
        private ConsultSdkFindDoctorType FindDoctorType
        {
            get
            {
                // -1 is the "not configured" sentinel that GetSdkConsultType checks for. A value
                // of an incompatible boxed type throws while unboxing, the catch swallows it, and
                // the sentinel is kept.
                ConsultSdkFindDoctorType findType = (ConsultSdkFindDoctorType)(-1);
                try
                {
                    object valObj = GetFlowResource("ConsultSdkFindDoctorType");
                    if (valObj != null)
                    {
                        findType = (ConsultSdkFindDoctorType)valObj;
                    }
                }
                catch { }
                return findType;
            }
        }
        /// <summary>
        /// 是否使用医生选择类型（配置项）
        /// </summary>
        private bool CanUseFindDoctorType
        {
            get
            {
                bool res = false;
                try
                {
                    object valObj = GetFlowResource("IsCanUseFindDoctorType");
                    // Only a value whose string form is exactly "1" enables this; "true" or 1.0
                    // don't.
                    if ((valObj?.ToString()) == "1") res = true;
                }
                catch { }
                return res;
            }
        }

        private bool IsMultiDpmtIdCheckParamBeforeConsult
        {
            get
            {
                bool res = false;
                try
                {
                    // Enables the isParamError check that LoginDispatchServer runs before calling
                    // CustomLogin; only the string "1" counts.
                    object valObj = GetFlowResource("IsMultiDpmtIdCheckParamBeforeConsult");
                    string valStr = valObj?.ToString();
                    if (valStr == "1") res = true;
                }
                catch { }
                return res;
            }
        }

        /// <summary>
        /// Picks one of two layouts by primary screen width; for example 1366 or wider gets a
        /// 508-pixel right column and no spacer row. It also hooks the ad image failure fallback,
        /// takes the view model from DataContext, and subscribes to SelectedDrugSubmit. Submitted
        /// drugs are stored and pushed at once, and PushDrugToPharmacist itself returns early
        /// unless kInTask is set.
        /// </summary>
        public ConsultPage()
        {
            InitializeComponent();
            if (SystemParameters.PrimaryScreenWidth >= 1366)
            {
                RightColunm.Width = new GridLength(508);
                VideoRow.Height = new GridLength(432);
                VideoControlRow.Height = new GridLength(142);
                NullRow.Height = new GridLength(0);
            }
            else
            {
                RightColunm.Width = new GridLength(404);
                VideoRow.Height = new GridLength(420);
                VideoControlRow.Height = new GridLength(176);
                NullRow.Height = new GridLength(20);
            }
            ad_img_1.ImageFailed += OnImageFailed;
            vm = DataContext as ConsultPageVM;
            storeId = AppConfigSetting.GetValue("storeID");
            storeName = AppConfigSetting.GetValue("storeName");
            prescription.ParentControl = this;
            Messenger.Default.Register<List<PcDrug>>(this, "SelectedDrugSubmit", (drugs) =>
            {
                SelectedDrugDmn.Instance.Drugs = drugs;
                PushDrugToPharmacist();
            });
        }

        /// <summary>
        /// Serves as the step's forward action for EndTask, the back button, StartPrescription and
        /// the delayed disconnect path. It asks the flow for a Default-mode redirect in the PRE
        /// direction and discards the result.
        /// </summary>
        public override void OnNextRequest()
        {
            bool isPre = this.OnStepRedrectEvent(DradaRio.Flow.FlowRedrectDirectionEnum.PRE, DradaRio.Flow.FlowRedrectMode.Default);
        }

        /// <summary>
        /// Runs each time the step is entered. Each unsubscribe comes before its subscribe, so
        /// re-entering doesn't attach the same handler twice. The doctor from the flow replaces
        /// vm.DoctorInfo only when one is present, or in quick-recipe mode, where a null clears it.
        /// distransfer becomes 0 when IsReconnectDoctor is true, otherwise 1.
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;

            Messenger.Default.Unregister<string>(this, "StartTalk", OnStartTalk);
            Messenger.Default.Register<string>(this, "StartTalk", OnStartTalk);
            Messenger.Default.Unregister<object>(this, "ShowVideoArea", ShowVideoArea);
            Messenger.Default.Register<object>(this, "ShowVideoArea", ShowVideoArea);
            // 流程中选定的医生（处方审核、藏医问诊的医生列表不设流程资源，自行设置 vm.DoctorInfo）；医生不在线转匹配在线医生时不指定医生
            DoctorInfo doctor = GetFlowResource("DoctorInfo") as DoctorInfo;
            if (doctor != null || IsStartConsultWithQuickRecipe == 1)
                vm.DoctorInfo = doctor;
            if (DeptSelectId > 0)
            {
                ConsultBusinessDmn.Instance.dept_id = vm?.DoctorInfo?.supDpmtId ?? 0;
            }
            else
            {
                ConsultBusinessDmn.Instance.dept_id = 0;
            }

            ConsultBusinessDmn.Instance.distransfer = IsReconnectDoctor() ? 0 : 1;
            ConsultBusinessDmn.Instance.IsIDNumberAgeNotPreferred = IsIDNumberAgeNotPreferred;
            // These resets must come before StartConsult and Page_Loaded. ProgressInit runs only
            // while isInitProgress is false, and the end and prompt logic reads IsStartTask,
            // IsUserClose and IsPrompt.
            bottomRetryCount = 0;
            isInitProgress = false;
            IsTimeOverStart = false;
            IsStartTask = false;
            IsUserClose = false;
            IsPrompt = true;
            DisconnectedReason = 0;
            PromptWindow2.Instance.Init();
            PromptWindow2.Instance.Hide();
            PromptWindow4.CloseAll();

            ChooseDrugBtn.IsEnabled = false;

            StartConsult();
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (HomePage.Entry == EntryType.KYXT || HomePage.Entry == EntryType.KYTAIJI || IsNoSelectDrugWhenConsult)
                    chooseDrugArea.Visibility = Visibility.Collapsed;
                else
                    chooseDrugArea.Visibility = Visibility.Visible;
            }), DispatcherPriority.Normal);
            // Ends any talk and channel left on the previous controller before a new session;
            // ConsultController is null until the first CE_SERVICE_START.
            ConsultController?.FTEndTalk();//每次咨询前先清理会话sdk ，增强健壮性
            ConsultController?.FTLeaveChannel();

            ConsultADPlayMananger.Instance.SetImageObj(ad_img_1);
            ConsultADPlayMananger.Instance.SetMediaElementObj(mediaElement);
            ConsultADPlayMananger.Instance.SetVideoAdParentControl(adGrid);
            // 重置加载的成功药品标志
            Messenger.Default.Send<string>(null, "ChooseDrugVM_ClearResource");
            ad_img_1.Source = GetBottomAdDefaultImageSource(MainWindow.kPicStyle);
            if (ConsultBusinessDmn.Instance.IsGuiZhouInsuranceBusiness)//贵州医保业务不走
            {
                StoreInfoDmn.Instance.SupportCfgList.Clear();
            }
            else
            {
                // The store support list is fetched only when it is empty. A nonzero return or an
                // exception shows the prompt and returns to the previous step, while success
                // caches the code list and chain ids on StoreInfoDmn.
                if (StoreInfoDmn.Instance.SupportCfgList == null || StoreInfoDmn.Instance.SupportCfgList.Count == 0)
                {
                    try
                    {
                        LORVETRO.Trade.APPMWebService.Entries.RequestEntry.StoreSupportCfg cfgReq = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.StoreSupportCfg();
                        var rtv = DradaRio.Service.APPMWebService.Instance.GetStoreSupportCfg(ref cfgReq);
                        if (rtv == 0)
                        {
                            StoreInfoDmn.Instance.SupportCfgList = cfgReq.codeList;
                            StoreInfoDmn.Instance.VirtChainId = cfgReq.virtualChainId;
                            StoreInfoDmn.Instance.virtualMedicalInsuranceChainId = cfgReq.virtualMedicalInsuranceChainId;
                        }
                        else
                        {
                            PromptWindow4.Instance2.SetPromptText("获取药品清单数据失败,请重新发起咨询!");
                            this.OnReturnRequest();
                        }
                    }
                    catch
                    {
                        PromptWindow4.Instance2.SetPromptText("获取药品清单数据失败,请重新发起咨询!");
                        this.OnReturnRequest();
                    }
                }
            }
        }

        /// <summary>
        /// Uses Dispatcher.Invoke, which blocks until the ad, timer, transfer window and prompt are
        /// reset on the UI thread, before the SDK is closed and the session flags are cleared
        /// below.
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultLogCallback-= ConsultLogCallback;
            Messenger.Default.Unregister<string>(this, "StartTalk", OnStartTalk);
            Messenger.Default.Unregister<object>(this, "ShowVideoArea", ShowVideoArea);

            base.Dispatcher.Invoke(new Action(() =>
            {
                if (IsADPlay)
                {
                    PelveNo.Instance.WriteLog("ClearResource  StopVideo");
                    StopVideo();
                }
                StopTiming();
                if (doctorOfflineTransfer != null && doctorOfflineTransfer.Visibility == System.Windows.Visibility.Visible)
                {
                    doctorOfflineTransfer.Visibility = System.Windows.Visibility.Collapsed;
                }
                PromptWindow2.Instance.Init();
                PromptWindow2.Instance.Hide();
                qrCodeControl.ShowStatus = -1;
            }), DispatcherPriority.Normal);

            // Clearing openId makes ConnectWSWhenNoScan open a new WebSocket binding on the next
            // Client-entry consultation.
            UserInfoDmn.Instance.openId = "";
            ConsultSdkClose();
            prescription.EndAudit();
            StopConnectionTimeOutCount();
            IsQuickRecipeOver = false;
            RecvTask = false;
            // kInTask goes false through its setter, which only stores the value when false, so no
            // UI update is posted here.
            kInTask = false;
            if (SelectedDrugDmn.Instance.Drugs != null)
                SelectedDrugDmn.Instance.Drugs.Clear();
            LORVETRO.Trade.ReciveSerImp.HttpWebRevImp.Instance.Close();
            getSignatureStatusTimer?.Dispose();
            prescription.HideWaitDoctorConfirmPrompt();
            // 重置加载的成功药品标志
            Messenger.Default.Send<string>(null, "ChooseDrugVM_ClearResource");
        }

        #region timer count
        /// <summary>
        /// A step timeout only closes the SDK; IsTimeOverStart below decides when the base class
        /// may start that timeout.
        /// </summary>
        public override void TimeOverEvent()
        {
            ConsultSdkClose();
        }

        public override void TimeNotifyEvent(int iTime)
        {
        }
        bool _IsTimeOverStart = false;
        /// <summary>
        /// Reports true only when the timeout was armed (by StartPrescription) and no consultation
        /// is running, so an active call is never timed out by the step timer.
        /// </summary>
        public override bool IsTimeOverStart
        {
            get
            {
                return _IsTimeOverStart && !ConsultPage.kInTask;
            }
            set
            {
                _IsTimeOverStart = value;
            }
        }
        #endregion

        // 是否重连接过医生
        private bool IsReconnectDoctor()
        {
            // 单号已知的情况下，不去重连接医生
            if (!string.IsNullOrEmpty(vm.DoctorInfo?.account) && vm.DoctorInfo.account.IndexOf('|') > 0)
                return true;
            else if (ReconnectDoctorType == 1)
                return true;
            else if (this.GetSdkConsultType() == 3)
            {
                return true;
            }
            // false makes InitResource send distransfer 1. An account with '|' after its first
            // character, ReconnectDoctorType 1 (also its default when unset), or SDK type 3 all
            // count as a reconnect.
            return false;
        }

        /// <summary>
        /// Resets the call controls to the waiting state and hides both the duration and the wait
        /// notice. It then enumerates DirectShow video input devices through AForge. No device, or
        /// a single device carrying the listed virtual-camera name, shows the "no camera" prompt,
        /// but the consultation still proceeds.
        /// </summary>
        public void StartConsult()
        {
            IsMatchChange = false;
            EndButton.Visibility = Visibility.Visible;
            back_btn.Visibility = Visibility.Hidden;
            queueCount.Text = "";
            UploadBtn.IsEnabled = false;
            EndButton.IsEnabled = true;
            duration.Text = "00:00:00";
            HideDurationAndWaitNotice();
            prescription.PageInit();
            var cameraObj = new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
            if (cameraObj.Count <= 0)
            {
                PromptWindow2.Instance.SetPromptText("未找到摄像头", true, "确定");
            }
            else if (cameraObj.Count == 1)//仅一个摄像头，判断是否虚拟摄像头，如果是虚拟摄像头，提示用户“未找到摄像头
            {
                var cameraInfo = cameraObj[0];
                if (cameraInfo.Name == "VDeskCam")//是“VDeskCam”虚拟摄像头
                {
                    PromptWindow2.Instance.SetPromptText("未找到摄像头", true, "确定");
                }
            }
        }

        /// <summary>
        /// Marks the end as user-initiated before EndTask, which changes both the prompts shown by
        /// later SDK events and where EndTask navigates.
        /// </summary>
        private void EndButton_Click(object sender, RoutedEventArgs e)
        {
            IsUserClose = true;
            EndTask();
        }

        /// <summary>
        /// Runs on a thread-pool task. ConsultSdkClose runs first and the button swap is posted to
        /// the UI thread. Then either the rating window opens on the dispatcher, continuing when it
        /// closes, or signature polling or the prescription audit starts right away on this thread.
        /// </summary>
        private void EndButtonThreadFun()
        {
            ConsultSdkClose();
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                EndButton.Visibility = Visibility.Hidden;
                back_btn.IsEnabled = true;
                back_btn.Visibility = Visibility.Visible;
                UploadBtn.IsEnabled = false;
            }));
            if (MainWindow.kIsDoctorEvaluateEnable == 1)//显示医师评分：评分窗口关闭后再审方或离开本步骤
                base.Dispatcher.BeginInvoke(new Action(ShowEvaluateWindow));
            else
                StartGetSignatureStatusTimerOrStartPrescription();
        }

        /// <summary>
        /// 医师评分窗口：本次咨询的医生和咨询时长，关闭（提交或跳过）后继续
        /// </summary>
        private void ShowEvaluateWindow()
        {
            // The shown duration is consultDuration as of the last timer tick, because StopTiming
            // ran in EndConsultThread before this task started.
            EvaluateWindow evaluateWindow = new EvaluateWindow()
            {
                headImageUrl = vm?.DoctorInfo?.avatar,
                doctorName = vm?.DoctorInfo?.fullName,
                dpmtName = vm?.DoctorInfo?.dpmtName,
                theTitle = vm?.DoctorInfo?.title,
                duration = "咨询时长 " + consultDuration.ToString(@"hh\:mm\:ss"),
            };
            // The rating result is ignored; closing the window only restarts the signature and
            // prescription path on a new pool task.
            evaluateWindow.OnEvaluation = (result) => Task.Factory.StartNew(StartGetSignatureStatusTimerOrStartPrescription);
            evaluateWindow.Show();
        }

        /// <summary>
        /// Chooses what to do from three flags. Before talk started: if the user pressed End,
        /// return to the previous step; if the SDK ended it, go home after 30 seconds. During talk:
        /// run the full end sequence. After talk, when a user close comes again: go forward when
        /// IsStartTaskOnNext is 1, otherwise back.
        /// </summary>
        private void EndTask()
        {
            PelveNo.Instance.WriteLog(string.Format("EndTask IsStartTask={0},IsUserClose={1}, kInTask={2},IsStartTaskOnNext={3}", IsStartTask, IsUserClose, kInTask, IsStartTaskOnNext));
            if (!IsStartTask)
            {
                if (IsUserClose)
                    this.OnReturnRequest();
                else
                    ToHomePageAfter30S();
            }
            else
            {
                if (kInTask)
                {
                    // kInTask is cleared before ending, so a later EndTask while IsStartTask is
                    // still true takes the else branch instead of running the end sequence twice.
                    kInTask = false;
                    ConsultGrid.Visibility = Visibility.Hidden;//结束咨询时直接隐藏大视频区域
                    EndConsultThread();    
                }
                else
                {
                    if (IsUserClose)
                    {
                        if (IsStartTaskOnNext == 1)//处方审核通过后返回咨询自动进入下一步
                            this.OnNextRequest();
                        else
                            this.OnReturnRequest();
                    }
                }
            }
        }

        /// <summary>
        /// StopTiming runs on the calling UI thread and saves the duration to the flow. The SDK
        /// close and the rating or audit then run on a pool task while the End button is disabled.
        /// </summary>
        public void EndConsultThread()
        {
            StopTiming();
            Task.Factory.StartNew(EndButtonThreadFun);
            EndButton.IsEnabled = false;
            IsQuickRecipeOver = false;
        }

        /// <summary>
        /// During a recipe check the user must confirm, and confirming tears down the SDK session.
        /// Declining returns without disabling the button, so it can be pressed again.
        /// </summary>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            PelveNo.Instance.WriteLog(string.Format("back_btn_Click kInTask={0}", kInTask));
            if (PrescriptionControl.InRecipeCheck)
            {
                bool result = LORVETRO.UI.View.ChoiceWindow.Instance.Display("正在进行审方业务，是否结束审方？", Application.Current.MainWindow, "系统提示");
                if (result)
                {
                    ConsultController?.FTEndTalk();
                    ConsultController?.FTLeaveChannel();
                    LORVETRO.Device.VideoSdk.ConsultSdk.CustomEndTask();
                    LORVETRO.Device.VideoSdk.ConsultSdk.CustomLogout();
                    prescription?.PopupHiden();
                }
                else
                    return;
            }
            prescription?.PopupHiden();
            // Disabled before navigating so a double click can't issue two navigations.
            back_btn.IsEnabled = false;

            PelveNo.Instance.WriteLog(string.Format("back_btn_Click IsStartTaskOnNext={0}", IsStartTaskOnNext));
            if (IsStartTaskOnNext == 1)//处方审核通过后返回咨询自动进入下一步
            {
                this.OnNextRequest();
            }
            else
                OnGoHomeRequest();
        }

        private void ToHomePageAfter30S()
        {
            MainWindow.ToHomePageAfter30S(ConsultController);
        }

        /// <summary>
        /// ProgressInit starts the dispatch login in the background. The native handles of the
        /// local and remote video hosts are stored as flow resources for components that render the
        /// call.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ProgressInit();
            ConsultADPlay?.ClearAdStat();
            grid_bottomAd.Visibility = Visibility.Visible;
            PlayBottomAd();
            SetFlowResource("RemoteView", remote.Handle);
            SetFlowResource("LocalView", local.Handle);
        }

        /// <summary>
        /// Restores the default avatar and placeholder nickname so the next user doesn't see the
        /// previous user's WeChat profile.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            IsQuickRecipe = false;
            ConsultADPlay?.StopBottomAd();
            ConsultADPlay?.SaveAdStatisticsResult();
            userAvatar.Source = new BitmapImage(new Uri("/Home/Image/wechat_avatar.png", UriKind.Relative));
            userNick.Text = "用户昵称";
        }

        /// <summary>
        /// 无微信扫码初始化连接  //微信获取昵称和头像
        /// </summary>
        private void ConnectWSWhenNoScan()
        {
            // Only the Client entry binds a WeChat user. With no openId yet a WebSocket is opened;
            // otherwise the cached avatar and nickname are shown. It runs on a pool task before
            // LoginDispatchServer.
            if (HomePage.Entry == EntryType.Client)
            {
                if (UserInfoDmn.Instance.openId == "")
                {
                    ConnectWs();
                }
                else
                {
                    base.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (UserInfoDmn.Instance.avatar != null)
                            userAvatar.Source = UserInfoDmn.Instance.avatar;
                        userNick.Text = UserInfoDmn.Instance.nickName;
                    }), DispatcherPriority.Normal);
                }
            }
        }

        /// <summary>
        /// 未扫描时，链接到服务器获取openId
        /// </summary>
        private void ConnectWs()
        {
            try
            {
                // Incoming messages go to PraseWsClientMessage. The error callback receives a
                // status string, and "1" opens a new PromptWindow2 instance instead of reusing the
                // shared one.
                LORVETRO.Trade.ReciveSerImp.HttpWebRevImp.Instance.ConnectWs((s, ea) => {
                    PraseWsClientMessage(ea);
                }, (p) => {
                    PelveNo.Instance.WriteLog("ConnectWs eventErrHandler info:" + p);
                    base.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (p == "1")//如果是1，相当于后台链接失败或断开状态
                        {
                            PromptWindow2 tempPromptWindow = new PromptWindow2();
                            tempPromptWindow.SetPromptText("连接绑定服务失败！", true, "确定");
                        }
                    }));
                }, false);
            }
            catch (Exception ex)
            {
                App.OSSLog.Info(ex.Message);
            }
        }

        /// <summary>
        /// 解析回答信息
        /// </summary>
        /// <param name="ea"></param>
        private void PraseWsClientMessage(MessageEventArgs ea)
        {
            // Expects a UTF-8 message with at least 7 '|'-separated fields. Field 5 is the status,
            // where "0" means success; field 3 is the openId, field 4 an optional avatar URL and
            // field 6 the nickname. For example "a|b|c|OID|URL|0|Nick" stores OID and shows Nick.
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                string data = System.Text.Encoding.UTF8.GetString(ea.RawData);//后台传值的编码格式，如果格式不对，解码出现乱码
                string[] strs = data.Split('|');
                PelveNo.Instance.WriteLog("咨询界面VIP快速排队扫码,收到回调 data=" + data);
                if (strs.Length > 6)
                {
                    if (strs[5] == "0")//成功
                    {
                        // Inside this branch strs[5] is always "0", so DayMonthNum is set to 0.
                        UserInfoDmn.Instance.DayMonthNum = Convert.ToInt32(strs[5]);//0
                        UserInfoDmn.Instance.openId = strs[3];//微信openId
                        userNick.Text = strs[6];
                        if (strs[4] != "")
                            userAvatar.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(strs[4], UriKind.RelativeOrAbsolute));

                        qrcodePopup.IsOpen = false;
                        qrCodeControl.ShowStatus = -1;
                        // Drugs already on the prescription are bound to the new WeChat id before
                        // QuickRecipe starts a new session.
                        if (PrescriptionData.Instance.Drugs != null && PrescriptionData.Instance.Drugs.Count > 0)
                            PrescriptionControl.BindWXIDToBusinessId(PrescriptionData.Instance.Drugs);

                        this.QuickRecipe();
                    }
                    else//扫码失败判断操作流程
                    { PelveNo.Instance.WriteLog("咨询界面VIP快速排队扫码,扫码受限，返回非0"); }
                }
                else
                { PelveNo.Instance.WriteLog("咨询界面VIP快速排队扫码,解析回调信息格式,信息<6"); }
            }));
        }

        private void DisplayQrcodeData(QrcodeData data)
        {
            try
            {
                // A null QR result shows the failure indicator and leaves the previous images in
                // place.
                fail.Visibility = (data == null) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                if (data == null) return;
                PelveNo.Instance.WriteLog(string.Format("咨询页面二维码 code={0}", data.Code));
                // The same image feeds both sources of the embedded QR control and the popup's
                // qrcode image.
                qrCodeControl.Source2 = data.Image;

                qrCodeControl.Source1 = data.Image;
                qrcode.Source = data.Image;
                PelveNo.Instance.WriteLog("咨询页面二维码 DisplayQrcodeData 成功");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("咨询页面，展示二维码 DisplayQrcodeData 异常", ex);
            }
        }

        /// <summary>
        /// 在咨询页面展示二维码
        /// </summary>
        /// <param name="isMATCH_SUCCEED"></param>
        /// <param name="queue"></param>
        public void ShowQrcode(bool isMATCH_SUCCEED, int queue = 0)
        {
            // Applies only to the Client entry in VIP consult mode; otherwise any open popup is
            // closed. When not yet matched, it offers quick recipe unless it already ran. Then
            // IsWait picks between the queue offer and the pickup code.
            if (HomePage.Entry != EntryType.Client) return;
            PelveNo.Instance.WriteLog(string.Format("ShowQrcode isMATCH_SUCCEED={0},queue={1}", isMATCH_SUCCEED, queue));
            if (!StoreInfoDmn.Instance.IsVIPConsultMode) { ClosePopupWindow(); return; }

            if (!isMATCH_SUCCEED)
            {
                if (IsQuickRecipeOver)
                {
                    ClosePopupWindow();
                    return;
                }
                if (IsShowQuickRecipe())
                {
                    // Users already identified get the popup with a button; others get the payment
                    // QR code embedded with ShowStatus 1.
                    if (isHaveQrcode())
                    {
                        PelveNo.Instance.WriteLog("ShowQuickRecipeButton 调用");
                        ShowQuickRecipeButton();
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("ShowQuickRecipeQrCode 调用");
                        ShowQuickRecipeQrCode();
                    }
                }
            }

            if (IsWait)
            {
                ShowQuickRecipeTips(queue);
            }
            else
            {
                ShowTakeAwayPrescription();
            }
        }

        /// <summary>
        /// Repeats the button-or-QR choice for a waiting user; it does nothing when
        /// IsShowQuickRecipe is false.
        /// </summary>
        private void ShowQuickRecipeTips(int queue)
        {
            if (!IsShowQuickRecipe()) return;
            if (isHaveQrcode())
            {
                PelveNo.Instance.WriteLog("ShowQuickRecipeButton 调用");
                ShowQuickRecipeButton();
            }
            else
            {
                PelveNo.Instance.WriteLog("ShowQuickRecipeQrCode 调用");
                ShowQuickRecipeQrCode();
            }
        }

        /// <summary>
        /// 第三方问诊销售单来源,判断是否需要欠费二维码弹窗
        /// </summary>
        /// <returns></returns>
        private bool IsShowQuickRecipe()
        {
            // Hides quick recipe only for a doctor with jobType 3 whose store cost record shows
            // oweDoctor "2" while deviceState isn't "2". For example deviceState "1" with
            // oweDoctor "2" hides it; deviceState "2" shows it.
            if (vm?.DoctorInfo != null && vm.DoctorInfo.jobType == 3)
            {
                var cost = StoreInfoDmn.Instance.ERPStoreCostRSP;
                bool isOwe = cost != null && cost.deviceState != "2" && cost.oweDoctor == "2";
                if (isOwe) return false;
            }
            return true;
        }

        /// <summary>
        /// Only users not yet identified get the pickup QR code, shown embedded with ShowStatus 2
        /// while the popup stays closed.
        /// </summary>
        private void ShowTakeAwayPrescription()
        {
            if (!isHaveQrcode())
            {
                PelveNo.Instance.WriteLog("ShowTakeAwayPrescription isHaveQrcode false");
                DisplayQrcodeData(QrCodeDmn.Instance.GetQrcodeData(QrcodeKey.Pickup));
                qrcodePopup.IsOpen = false;
                qrCodeControl.ShowStatus = 2;
            }
        }

        /// <summary>
        /// Closing an already closed popup does nothing, including leaving ShowStatus as it is.
        /// </summary>
        private void ClosePopupWindow()
        {
            if (!qrcodePopup.IsOpen) return;
            qrcodePopup.IsOpen = false;
            qrCodeControl.ShowStatus = -1;
        }

        /// <summary>
        /// 检查是否已经设置换方按钮  扫码授权按钮
        /// </summary>
        /// <returns></returns>
        private bool isHaveQrcode()
        {
            // True means the user is already identified, either by a scan or, in the new login
            // mode, by a valid login on channel 1. Such users get a button instead of a QR code.
            if (UserInfoDmn.Instance.IsScaned)
            {
                PelveNo.Instance.WriteLog("isHaveQrcode Home.UserNotes3.IsScaned true");
                return true;
            }
            if (ParasConditionContainer.Instance.IsNewUserLoginMode)
            {
                if (UserInfoDmn.Instance.IsValid && UserInfoDmn.Instance.LoginChannel == 1)
                {
                    PelveNo.Instance.WriteLog("isHaveQrcode 合规微信模式");
                    return true;
                }
            }
            PelveNo.Instance.WriteLog("isHaveQrcode false");
            return false;
        }

        /// <summary>
        /// ShowStatus values used in the page: 1 is the payment QR code, 2 the pickup code, and -1
        /// hidden.
        /// </summary>
        private void ShowQuickRecipeQrCode()
        {
            DisplayQrcodeData(QrCodeDmn.Instance.GetQrcodeData(QrcodeKey.PayForPrescription));
            ScanModePopupGrid.Visibility = System.Windows.Visibility.Visible;
            ButtonModePopupGrid.Visibility = System.Windows.Visibility.Hidden;

            qrcodePopup.IsOpen = false;
            qrCodeControl.ShowStatus = 1;
        }

        /// <summary>
        /// The button grid is shown inside the open popup while the embedded QR control is hidden;
        /// the kInTask setter closes this popup once talk starts.
        /// </summary>
        private void ShowQuickRecipeButton()
        {
            ScanModePopupGrid.Visibility = System.Windows.Visibility.Hidden;
            ButtonModePopupGrid.Visibility = System.Windows.Visibility.Visible;
            qrcodePopup.IsOpen = true;
            qrCodeControl.ShowStatus = -1;
        }

        /// <summary>
        /// 关闭快速排队二维码或者按钮页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseQrcodePopup_Click(object sender, RoutedEventArgs e)
        {
            qrcodePopup.IsOpen = false;
            qrCodeControl.ShowStatus = -1;
        }

        /// <summary>
        /// Switches the main frame straight to the shared upload page, outside the step flow;
        /// kUploadPage is reset each time StartTalk runs.
        /// </summary>
        private void UploadBtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.MainFrame.Content = MainWindow.kUploadPage;
        }

        //优先队排二维码。之前有队排信息，查看是否有医生在线
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The popup button for identified users; QuickRecipe itself returns unless the user is
            // still waiting in the queue.
            qrcodePopup.IsOpen = false;
            QuickRecipe();
        }


        /// <summary>
        /// 快速排队换方
        /// </summary>
        private void QuickRecipe()
        {
            // Moves a waiting user to a quick-recipe session. The timeout is stopped and
            // DisconnectedReason is set to 1 first, so the CE_DISCONNECTED caused by the logout
            // below keeps the ad running. int.Parse throws if the configured port is missing or
            // not a number.
            if (!IsWait) return;
            StopConnectionTimeOutCount();
            string ip = AppConfigSetting.GetValue("NewDispatcherServerIP");
            int port = int.Parse(AppConfigSetting.GetValue("NewDispatcherServerPort"));

            IsQuickRecipe = true;
            DisconnectedReason = 1;
            ConsultController?.FTEndTalk();
            ConsultController?.FTLeaveChannel();
            LORVETRO.Device.VideoSdk.ConsultSdk.CustomEndTask();//结束当前会话
            LORVETRO.Device.VideoSdk.ConsultSdk.CustomLogout();//断开当前会话，准备新会话
            DoctorDmn.Instance.OnlineDoctorAccountsStr = null;

            string strJson = "";
            strJson = BusinessDealMng.Instance.GetJsonStr(HomePage.Entry);
            // Without a department choice, the first "dept_id": number, entry is removed from the
            // dispatch JSON. For example {"x":1,"dept_id": 12 ,"y":2} becomes {"x":1,"y":2}; a
            // dept_id with no comma after it doesn't match and stays.
            if (!(DeptSelectId > 0))
            {
                if (!string.IsNullOrEmpty(strJson))
                {
                    System.Text.RegularExpressions.Regex _re = new System.Text.RegularExpressions.Regex("\"dept_id\":\\s*-?[\\d]*\\s*,");
                    strJson = _re.Replace(strJson, "", 1);
                }
            }
            PelveNo.Instance.WriteLog("QuickRecipe 扫码咨询，传给调度的strJson=" + strJson);
            // Logs in again with SDK type 1, no doctor account and zero ids, so dispatch picks any
            // doctor; -1 is the failure code.
            int rtv = LORVETRO.Device.VideoSdk.ConsultSdk.CustomLogin(ip, port, storeName, LORVETRO.Trade.RequestCachData.Instance.MacId, storeId, 1, "", 0, 0, 0, strJson, APPMWebService.flavor, ZenlaviaConsultSdk.callback, IntPtr.Zero, true);
            if (rtv == -1)
            {
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PromptWindow2.Instance.SetPromptText("登陆咨询服务失败", true, "确定");
                    PelveNo.Instance.WriteLog("登陆咨询服务失败 QuickRecipe() 30S");
                    ToHomePageAfter30S();
                }), DispatcherPriority.Normal);
            }
            else
            {
                // On success the notice and wait state are reset and a fresh connection timeout
                // starts; IsQuickRecipeOver keeps the quick-recipe offer from showing again.
                DisplayNotice("寻找医生中...");
                SetWait(false);
                StartConnectionTimeOutCount();
                IsQuickRecipeOver = true;
            }
        }

        /// <summary>
        /// 登陆智能调度中心
        /// </summary>
        private void LoginDispatchServer()
        {
            // The dispatch address comes from the doctor's dispatchAddr when it has at least two
            // ':'-separated parts, for example "h:9000" gives host h and port 9000. Otherwise the
            // configured address is used. Extra parts after the port are ignored.
            string ip;//调度所 ip
            int port;//调度所 port
            int org_id;//医院id
            string account;//医生账号
            int dept_id;

            if (vm.DoctorInfo != null && !string.IsNullOrEmpty(vm.DoctorInfo.dispatchAddr))
            {
                string[] dispatchAddr = vm.DoctorInfo.dispatchAddr.Split(':');
                if (dispatchAddr.Count() > 1)
                {
                    ip = dispatchAddr[0];
                    port = int.Parse(dispatchAddr[1]);
                }
                else
                {   //配置文件作为兜底
                    ip = AppConfigSetting.GetValue("NewDispatcherServerIP");
                    port = int.Parse(AppConfigSetting.GetValue("NewDispatcherServerPort"));
                }
            }
            else
            {   //配置文件作为兜底
                ip = AppConfigSetting.GetValue("NewDispatcherServerIP");
                port = int.Parse(AppConfigSetting.GetValue("NewDispatcherServerPort"));
            }
            // A positive LastBusiId from the flow is carried in LastConsultBusiId and sent in the
            // login's dept_id slot.
            if (LastBusiId > 0)
                LastConsultBusiId = (int)LastBusiId; /* 退款带过来的旧ID值 */
            if (!string.IsNullOrEmpty(OpenId))
                PrescriptionControl.OpenId = OpenId;

            int iType = GetSdkConsultType();//获取SDKkey类型

            // Type 1 is quick recipe: it uses an empty account and sets the same flags QuickRecipe
            // sets. Types 3 and the default read vm.DoctorInfo, so they need a doctor to be set.
            if (iType == 1)
            {
                account = "";
                org_id = 0;
                IsQuickRecipe = true;
                DisconnectedReason = 1;
                IsQuickRecipeOver = true;
            }
            else if (iType == 3)
            {
                org_id = (int)vm.DoctorInfo.hospitalId;
                account = vm.DoctorInfo.account;
                // For type 3 the current online doctor accounts are computed and stored on
                // DoctorDmn before the login.
                DoctorDmn.Instance.OnlineDoctorAccountsStr = DoctorDmn.Instance.GetOnlineDoctorAccountsStr(DoctorListDmn.Instance.GetCurrentDoctorList());
            }
            else
            {
                org_id = 0;
                account = vm.DoctorInfo.account;
            }
            dept_id = LastConsultBusiId;

            string json = BusinessDealMng.Instance.GetJsonStr(HomePage.Entry);
            // With the multi-department check enabled, an empty doctor list under isUseDpmtId "1"
            // stops the login and sends the user home after 30 seconds.
            if (IsMultiDpmtIdCheckParamBeforeConsult && isParamError())
            {
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PromptWindow4.Instance.SetPromptText("连接失败，请重试。", true, "确定");
                    ToHomePageAfter30S();
                }), DispatcherPriority.Normal);
            }
            else if (LORVETRO.Device.VideoSdk.ConsultSdk.CustomLogin(ip, port, storeName, LORVETRO.Trade.RequestCachData.Instance.MacId, AppConfigSetting.GetValue("storeID"), iType, account, org_id, 0, dept_id, json, APPMWebService.flavor, ZenlaviaConsultSdk.callback, IntPtr.Zero, true) == -1)
            {
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PromptWindow2.Instance.SetPromptText("登陆咨询服务失败", true, "确定");
                    PelveNo.Instance.WriteLog("登陆咨询服务失败 LoginDispatchServer() 30S");
                    ToHomePageAfter30S();
                }), DispatcherPriority.Normal);
            }
            else
            {
                PelveNo.Instance.WriteLog("咨询医生 CustomLogin 调用成功");
                // The connection timeout starts only after a successful login call, and the
                // carried business id is used only once.
                StartConnectionTimeOutCount();
                LastConsultBusiId = 0;
            }
        }

        /// <summary>
        /// Picks the SDK call type in priority order: quick-recipe start gives 1, then a configured
        /// FindDoctorType, then an mInsuranceType of 3 or 1 gives 3, then the business default. For
        /// example with IsStartConsultWithQuickRecipe 1, the result is 1 whatever else is
        /// configured.
        /// </summary>
        public int GetSdkConsultType()
        {
            if (IsStartConsultWithQuickRecipe == 1)
            {
                return 1;
            }
            else if (IsCanUseFindDoctorType() && this.FindDoctorType != (ConsultSdkFindDoctorType)(-1))//优先使用技术侧配置
            {
                return (int)this.FindDoctorType;
            }
            else if (QuickPrescriptionBusinessDmn.Instance.WechatCallBackData?.mInsuranceType == 3)
            {
                return 3;
            }
            else if (QuickPrescriptionBusinessDmn.Instance.WechatCallBackData?.mInsuranceType == 1)
            {
                return 3;
            }
            return BusinessDealMng.Instance.GetConsultSDKType(HomePage.Entry);
        }

        /// <summary>
        /// Both third-party business keys always allow the configured find type; any other key
        /// depends on the IsCanUseFindDoctorType flow flag.
        /// </summary>
        private bool IsCanUseFindDoctorType()
        {
            if (ConsultBusinessDmn.Instance.BusinessKey == EntryType.ThirdPartyClient)
            {
                return true;
            }
            bool isCanUseFindDoctorType = false;
            if (ConsultBusinessDmn.Instance.BusinessKey == EntryType.ThirdPartyConsult)
            {
                return true;
            }
            if (this.CanUseFindDoctorType)
            {
                isCanUseFindDoctorType = this.CanUseFindDoctorType;
            }
            return isCanUseFindDoctorType;
        }

        /// <summary>
        /// Each SDK callback is posted to the UI dispatcher, so events run in arrival order on the
        /// UI thread. Events are dropped unless the consult type is FT_SDK; StartPrescription
        /// changes that type, which silences the SDK during the audit. CE_PUSH_DRUG is left out of
        /// the log.
        /// </summary>
        private void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (ConsultBusinessDmn.Instance.ConsultType != ValmeViaType.FT_SDK)
                {
                    return;//不是SDK咨询业务，抛弃这个回调
                };
                if (callbackData != null)
                {
                    if (callbackData.PEvent != PharmacistEvent.CE_PUSH_DRUG)
                    {
                        PelveNo.Instance.WriteLog(string.Format("ConsultPage.xaml.cs  callbackData  PEvent=={0}, int_val={1}, string_val={2}, json_val={3}",
                        callbackData.PEvent, callbackData.int_val, callbackData.string_val, callbackData.json_val));
                    }
                }
                else
                { PelveNo.Instance.WriteLog("ConsultPage.xaml.cs  callbackData==null"); }
                switch (callbackData.PEvent)
                {
                    case PharmacistEvent.CE_MATCH_RESET://视频传输失败，转为语音
                        // Hiding the large video area leaves the call running as audio only.
                        ConsultGrid.Visibility = Visibility.Hidden;
                        StopConnectionTimeOutCount();
                        PromptWindow2.Instance.SetPromptText("当前网络较差，已切换为语音通信", true, "确定");
                        break;
                    case PharmacistEvent.CE_VIDEO_OPEN:
                        ConsultGrid.Visibility = Visibility.Visible;//视频打开以后将大的视频区域显示出来
                        PelveNo.Instance.WriteLog("ConsultPage.xaml.cs CE_VIDEO_OPEN  StopVideo");
                        // Once video opens, the ad stops so it doesn't cover or compete with the
                        // call.
                        StopVideo();
                        break;
                    case PharmacistEvent.CE_MATCH_FAILED:
                        {
                            // No doctor can be matched: quick recipe ends, the prompt is shown
                            // once, and the page returns home after 30 seconds.
                            IsQuickRecipe = false;
                            DisplayNotice("医生不在线");
                            SetWait(false);
                            PelveNo.Instance.WriteLog("CE_MATCH_FAILED 30S");
                            StopConnectionTimeOutCount();
                            IsPrompt = false;
                            PromptWindow2.Instance.SetPromptText("医生不在线", true, "确定");
                            ToHomePageAfter30S();
                        }

                        break;
                    case PharmacistEvent.CE_MATCH_WAIT:
                        {
                            // Waiting in the queue stops the connection timeout, so a long queue
                            // doesn't count as a connection failure.
                            StopConnectionTimeOutCount();
                            ChooseDrugBtn.IsEnabled = true;


                            // The shown queue count may only stay the same or go down. With 5
                            // shown, a new value of 6 is logged and ignored, while 3 is shown and
                            // sets a 360-second countdown. An empty field fails to parse, so the
                            // first value is always taken.
                            int shownQueueCount = -1;
                            bool hasShownQueueCount = int.TryParse(queueCount.Text, out shownQueueCount);
                            if (hasShownQueueCount)
                            {
                                if ((callbackData.int_val) <= shownQueueCount)
                                {
                                    this.queueCount.Text = callbackData.int_val.ToString();
                                    this.UpdateConsultProgressWaitTime(callbackData);
                                }
                                else
                                {
                                    PelveNo.Instance.WriteLog("ConsultPage CE_MATCH_WAIT，当前排队人数" + queueCount.Text + "，后台传来排队人数" + callbackData.int_val.ToString() + "，不更新!");
                                }
                            }
                            else
                            {
                                this.queueCount.Text = callbackData.int_val.ToString();
                                this.UpdateConsultProgressWaitTime(callbackData);
                            }
                            DisplayNotice((callbackData.int_val).ToString(), true);
                            SetWait(true);//Wait

                            // The queue offer and the ad follow each wait update; an ad the user
                            // closed manually is not reopened.
                            ShowQrcode(false, callbackData.int_val);
                            if (!IsADPlay && !IsManualCloseAd)
                            {
                                PelveNo.Instance.WriteLog("ConsultPage.xaml.cs CE_MATCH_WAIT   OpenVideo");
                                OpenVideo();
                            }
                            break;
                        }
                    case PharmacistEvent.CE_MATCH_CHANGE:
                        try
                        {
                            // Stop and start each post to the dispatcher in order, so the count is
                            // reset to 120 before the timer starts again.
                            StopConnectionTimeOutCount();
                            ChooseDrugBtn.IsEnabled = true;
                            StartConnectionTimeOutCount();
                            ConsultMatchChangeJson rec = JsonDeal.JsonToObject<ConsultMatchChangeJson>(callbackData.json_val);
                            if (rec == null)
                            {
                                PelveNo.Instance.WriteLog("咨询医生步骤，收到调度服务信息，类型：PharmacistEvent.CE_MATCH_CHANGE，序列化json数据失败");
                                // This return leaves the whole posted handler, not just the
                                // switch.
                                return;
                            }
                            IsMatchChange = true;

                            DoctorInfo doctorInfo;
                            // The new doctor comes from the local list, then from QueryDetail. If
                            // both fail, an empty DoctorInfo is used so the view model still gets
                            // an object.
                            ConsultDoctorVM.GetDoctorDetail(rec.new_account, out doctorInfo);
                            if (doctorInfo == null)
                            {
                                DoctorDetail detail = null;
                                APPMWebService.GetInstance().QueryDetail(rec.new_account, ref detail);
                                doctorInfo = new DoctorInfo();
                                if (detail != null)
                                {
                                    doctorInfo.account = detail.account;
                                    doctorInfo.fullName = detail.fullName;
                                    doctorInfo.avatar = detail.avatar;
                                    doctorInfo.title = detail.title;
                                    doctorInfo.profession = detail.profession;
                                    doctorInfo.profile = detail.profile;
                                    doctorInfo.grade = detail.grade;
                                    doctorInfo.cnName = detail.cnName;
                                    doctorInfo.dpmtName = detail.dpmtName;
                                    doctorInfo.supDpmtName = detail.supDpmtName;
                                }
                            }

                            // The previous doctor is kept in OldDoctorInfo, and the flow resource
                            // is updated so later steps see the reassigned doctor.
                            ConsultPageVM vm = DataContext as ConsultPageVM;
                            vm.OldDoctorInfo = vm.DoctorInfo;
                            vm.DoctorInfo = doctorInfo;
                            SetFlowResource("DoctorInfo", doctorInfo);
                            vm.ReLoadDoctorInfo();



                            this.queueCount.Text = rec.queued.ToString();
                            // A queue of one or more goes back to the waiting notice; zero shows
                            // the duration area instead.
                            if (rec.queued >= 1)
                            {
                                DisplayNotice((rec.queued).ToString(), true);
                                SetWait(true);//Wait
                            }
                            else
                            {
                                DisplayNotice((rec.queued).ToString(), false);
                                SetWait(false);
                            }
                            // For these two reasons the offline transfer window opens; StartTalk
                            // closes it when the call begins.
                            if (string.Equals(rec.reason, "doctor_offline") || string.Equals(rec.reason, "doctor_no_accept"))
                            {
                                OffLineChangeDoctorHander();
                            }
                            if (!IsADPlay && !IsManualCloseAd && rec.queued > 0)
                            {
                                PelveNo.Instance.WriteLog("ConsultPage.cs CE_MATCH_CHANGE  OpenVideo");
                                OpenVideo();
                            }
                        }
                        catch { }
                        break;
                    case PharmacistEvent.CE_MATCH_SUCCEED:
                        ChooseDrugBtn.IsEnabled = true;
                        StopConnectionTimeOutCount();
                        StartConnectionTimeOutCount();

                        // The matched doctor account arrives in string_val; the lookup may return
                        // null, which then becomes vm.DoctorInfo.
                        string account = callbackData.string_val;
                        if (ConsultBusinessDmn.Instance.ConsultType == ValmeViaType.FT_SDK)
                        {
                            PelveNo.Instance.WriteLog("咨询医生步骤，收到调度服务信息，类型：PharmacistEvent.CE_MATCH_SUCCEED，医生账号:" + account);
                            DisplayNotice("等待接受任务");
                            SetWait(false);//Wait
                            // SetWait(false) runs first, so ShowQrcode then takes the pickup-code
                            // path.
                            ShowQrcode(true, 0);
                            ConsultPageVM vm = DataContext as ConsultPageVM;
                            if (IsQuickRecipe)
                                IsQuickRecipe = false;
                            DoctorInfo doctorInfo = this.getDoctorInfoByAccount(account);
                            vm.DoctorInfo = doctorInfo;
                            SetFlowResource("DoctorInfo", doctorInfo); //更新咨询医生信息
                            vm.ReLoadDoctorInfo();
                        }
                        break;
                    case PharmacistEvent.CE_SERVICE_START:
                        {
                            ChooseDrugBtn.IsEnabled = true;
                            StopConnectionTimeOutCount();
                            StartConnectionTimeOutCount();
                            // string_val holds the numeric task id; the kTaskId setter copies it
                            // to PrescriptionData asynchronously, and it is also saved as the
                            // "TaskId" flow resource.
                            ConsultPage.kTaskId = System.Convert.ToInt64(callbackData.string_val);
                            SetFlowResource("TaskId", callbackData.string_val); //SDK自己的TaskId更新到资源里面，后续业务会需要
                            DisplayNotice("已接受任务，正在建立网络连接");
                            SetWait(false);
                            try
                            {
                                ConsultBusinessRecJsonData RecData = JsonDeal.JsonToObject<ConsultBusinessRecJsonData>(callbackData.json_val);
                                ConsultBusinessDmn.Instance.RecData = RecData;
                                if (RecData != null)
                                    ConsultBusinessDmn.Instance.code = RecData.code;
                                // The video SDK object is chosen by RecData.videoType. If RecData
                                // is null, the exception is caught and logged, RecvTask stays
                                // false, and the later StartTalk refuses to open audio and video.
                                ConsultController = LORVETRO.Device.VideoSdk.FTOutConsultImp.GetSdkObj(RecData.videoType);
                                // The channel user id is the cached store id and Mac id joined
                                // with '-'.
                                ConsultController.FTJoinChannel(RecData.channelId, LORVETRO.Trade.RequestCachData.Instance.storeID + "-" + LORVETRO.Trade.RequestCachData.Instance.MacId, "");
                                ConsultPage.RecvTask = true;
                            }
                            catch
                            { PelveNo.Instance.WriteLog("反序列化ConsultBusinessRecJsonData失败 json_val=" + callbackData.json_val); }
                        }
                        break;
                    case PharmacistEvent.CE_UDP_ESTABLISH://监听通道ice连接好了
                        StopConnectionTimeOutCount();

                        // An int_val of 1 stops the timeout without starting the talk.
                        if (callbackData.int_val == 1)
                        {
                            PelveNo.Instance.WriteLog("PharmacistEvent.CE_UDP_ESTABLISH callbackData.int_val == 1 直接返回");
                            return;
                        }
                        StartTalk();

                        break;
                    case PharmacistEvent.CE_INSTANCE_END:
                        {
                            ChooseDrugBtn.IsEnabled = false;
                            DisplayNotice("咨询已结束");
                            SetWait(false);
                            IsPrompt = false;
                            // The failure prompt appears only when talk never started and the user
                            // didn't end the consultation; EndTask then picks the navigation.
                            if (!ConsultPage.isStartTask && !IsUserClose)
                            {
                                PromptWindow2.Instance.SetPromptText("网络连接失败，请重新发起咨询", true, "确定");
                            }
                            EndTask();
                            ConsultPage.RecvTask = false;
                            // int_val is forwarded on "BramedexConsultEnd"; StartTalk sends the
                            // same token with 10.
                            Messenger.Default.Send<int>(callbackData.int_val, "BramedexConsultEnd");

                        }
                        break;
                    case PharmacistEvent.CE_DRUGGIST_OFFLINE:
                        ChooseDrugBtn.IsEnabled = false;
                        if (IsADPlay)
                        {
                            PelveNo.Instance.WriteLog("CE_DRUGGIST_OFFLINE  StopVideo");
                            StopVideo();
                        }
                        DisplayNotice("对方已掉线");
                        SetWait(false);

                        Messenger.Default.Send<int>(callbackData.int_val, "BramedexConsultEnd");

                        StopConnectionTimeOutCount();
                        // The prompt shows only if no earlier terminal prompt was shown and the
                        // user didn't press End; EndTask runs either way.
                        if (!IsUserClose && IsPrompt)
                        {
                            IsPrompt = false;
                            PromptWindow2.Instance.SetPromptText("对方已掉线", true, "确定");
                        }
                        EndTask();
                        break;
                    case PharmacistEvent.CE_DISCONNECTED://断开连接，结束会话
                        StopConnectionTimeOutCount();
                        // The disconnect caused by QuickRecipe's logout is consumed once and
                        // otherwise ignored, so the ad and page stay as they are.
                        if (DisconnectedReason == 1)//扫码换方导致的CE_DISCONNECTED事件
                        {
                            PelveNo.Instance.WriteLog("ConsultPage.xaml.cs 扫码导致的CE_DISCONNECTED事件, 不停止广告");
                            DisconnectedReason = 0;
                        }
                        else
                        {
                            ChooseDrugBtn.IsEnabled = false;
                            // With no prompt yet and no user close, the prompt is shown. The page
                            // moves forward after 5 seconds when talk had started and
                            // IsStartTaskOnNext is 1, otherwise it goes home after 30 seconds, and
                            // the call is marked as ended.
                            if (!IsUserClose && IsPrompt)
                            {
                                IsPrompt = false;
                                PromptWindow2.Instance.SetPromptText("网络连接失败，请重新发起咨询", true, "确定");
                                if (ConsultPage.IsStartTask && IsStartTaskOnNext == 1)
                                    DelayExecution(5000, OnNextRequest);
                                else
                                    ToHomePageAfter30S();
                                if (ConsultPage.kInTask)
                                {
                                    ConsultPage.kInTask = false;
                                    ConsultGrid.Visibility = Visibility.Hidden;
                                }
                            }
                            else
                            {
                                // Otherwise the ad stops, EndTask runs, and any open drug
                                // selection window is closed.
                                if (IsADPlay)
                                {
                                    PelveNo.Instance.WriteLog("ConsultPage.xaml.cs CE_DISCONNECTED  StopVideo");
                                    StopVideo();
                                }
                                EndTask();
                                DispatcherHelper.CheckBeginInvokeOnUI(() => { ChooseDrugWnd?.Close(); });
                            }
                        }
                        break;
                    case PharmacistEvent.CE_OFFLINGISTIC_ARRIVAL://对方已离开
                        // The other side left: quick recipe ends, the prompt shows at most once,
                        // and the page goes home after 30 seconds without calling EndTask.
                        ChooseDrugBtn.IsEnabled = false;
                        IsQuickRecipe = false;
                        if (!IsUserClose && IsPrompt)
                        {
                            IsPrompt = false;
                            PromptWindow2.Instance.SetPromptText("对方已离开", true, "确定");
                        }
                        DisplayNotice("对方已离开");
                        SetWait(false);
                        StopConnectionTimeOutCount();
                        ToHomePageAfter30S();
                        break;
                    case PharmacistEvent.CE_PUSH_DRUG:
                        {
                            //医生推送药品给用户
                            string val = callbackData.json_val;
                            // The drug push is newline-separated, and each line goes to
                            // vm.InitDrugs; the handler already runs on the UI thread, so
                            // CheckBeginInvokeOnUI runs it directly.
                            string[] str_line_params = val.Split('\n');
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                ConsultPageVM vm = DataContext as ConsultPageVM;
                                PelveNo.Instance.WriteLog("PharmacistEvent.CE_PUSH_DRUG");
                                vm.InitDrugs(str_line_params);
                            });
                        }
                        break;
                    case PharmacistEvent.CE_PRESCRIPT_CHECK:
                        {
                            string val = callbackData.string_val;
                            string[] str_line_params = val.Split('|');
                            // Needs at least three '|'-separated fields. Shorter values are logged
                            // and dropped; for the KYXT entry the fields are sent on the KYXT
                            // token.
                            if (str_line_params.Length < 3)
                            {
                                App.OSSLog.Info(string.Format("value:{0}, format error", val));
                                PelveNo.Instance.WriteLog("PharmacistEvent.CE_PRESCRIPT_CHECK  value:" + val + ", format error");
                                return;
                            }
                            if (HomePage.Entry == EntryType.KYXT)
                            {
                                Messenger.Default.Send(str_line_params, MessageToken.KYXT_Prescript_Check);
                                // PromptWindow.kAuthPrompt keeps a second auth prompt from opening
                                // while one is showing.
                                if (PromptWindow.kAuthPrompt) return;
                                PromptWindow prompt = new PromptWindow();
                                prompt.AuthPrompt();
                            }
                        }
                        break;
                }}));
        }

        private void ConsultLogCallback(ConsultLogCallbackData callbackData)
        {
        }

        /// <summary>
        /// Hiding the grid is posted to the UI thread, while the talk end, channel leave, task end
        /// and logout run on the calling thread, which may be a pool thread.
        /// </summary>
        private void ConsultSdkClose()
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                ConsultGrid.Visibility = Visibility.Hidden;
            }));
            ConsultController?.FTEndTalk();
            ConsultController?.FTLeaveChannel();
            LORVETRO.Device.VideoSdk.ConsultSdk.CustomEndTask();
            LORVETRO.Device.VideoSdk.ConsultSdk.CustomLogout();
        }

        /// <summary>
        /// Lets another component start the talk through the "StartTalk" message; ignored unless
        /// the consult type is FT_SDK.
        /// </summary>
        private void OnStartTalk(string msg)
        {
            if (ConsultBusinessDmn.Instance.ConsultType != ValmeViaType.FT_SDK) return;
            StartTalk();
        }

        private void StartTalk()
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Only a task whose channel was joined on CE_SERVICE_START may start; a closed
                    // session is logged and left alone.
                    if (!RecvTask)
                    {
                        PelveNo.Instance.WriteLog("PharmacistEvent.CE_UDP_ESTABLISH RecvTask 为false，会话已经关闭，不再开启音视频!");
                        return;
                    }
                    ChooseDrugBtn.IsEnabled = true;
                    PelveNo.Instance.WriteLog(".0ConsultPage.xaml.cs CE_UDP_ESTABLISH  StopVideo");
                    StopVideo();
                    DisplayNotice("正在开启音视频咨询");
                    SetWait(false);
                    // Starts the talk with the native handles of the local and remote video hosts;
                    // a negative result shows a failure prompt and sends the user home after 30
                    // seconds.
                    int result = ConsultController.FTStartTalk(local.Handle, remote.Handle);
                    PelveNo.Instance.WriteLog(string.Format("ConsultManager.Instance.ConsultController.StartVideo retult={0}", result));
                    if (result < 0)
                    {
                        PromptWindow2.Instance.SetPromptText("本地音视频打开失败", true, "确定");
                        PelveNo.Instance.WriteLog("本地音视频打开失败 CE_UDP_ESTABLISH 30S");
                        ToHomePageAfter30S();
                        return;
                    }
                    ConsultGrid.Visibility = Visibility.Visible;
                    Messenger.Default.Send<int>(10, "BramedexConsultEnd");
                    CloseDoctorOfflineTransferWnd();
                    DisplayNotice("正在咨询中...");
                    SetWait(false);
                    // startTime is kept if talk was already running, so the shown duration isn't
                    // reset by a repeated start.
                    if (!kInTask)
                        startTime = DateTime.Now;
                    StartTiming();
                    if (mediaElement != null)
                        mediaElement.Volume = 0;
                    if (MainWindow.kDisableUserEndBusiness == 0)
                        EndButton.IsEnabled = true;
                    else
                        EndButton.IsEnabled = false;
                    // Both flags must be set before the pushes below, because PushDrugToPharmacist
                    // and PushCasePicsToPharmacist return early while kInTask is false.
                    IsStartTask = true;
                    kInTask = true;
                    PushDrugToPharmacist();
                    PushCasePicsToPharmacist();
                    MainWindow.kWorker.Put(new LORVETRO.UI.View.Mode.QueueData(QueueDataType.ConsultStart));
                    MainWindow.kUploadPage.Reset();
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("ConsultPage 打开视频异常：", ex);
                }
            }));
        }

        /// <summary>
        /// True only when multi-department mode ("1") is on and DoctorDmn has no doctors.
        /// </summary>
        private bool isParamError()
        {
            // 多科室业务，没有医生时无法选择科室
            if (ConsultBusinessDmn.Instance.isUseDpmtId == "1")
            {
                if (DoctorDmn.Instance.doctors == null || DoctorDmn.Instance.doctors.Count == 0)
                {
                    PelveNo.Instance.WriteLog("isUseDpmtId==1, doctors 为空。 多科室且医生为空");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// IsManualCloseAd stops CE_MATCH_WAIT, CE_MATCH_CHANGE and StartAudit from reopening the
        /// ad.
        /// </summary>
        private void CloseAd_Click(object sender, RoutedEventArgs e)
        {
            IsManualCloseAd = true;
            StopVideo();
        }

        /// <summary>
        /// kPicStyle 2 shows a fixed local logo image; other styles hand bottom ad playback to the
        /// ad player.
        /// </summary>
        private void PlayBottomAd()//原版底部广告
        {
            grid_bottomAd.Visibility = Visibility.Visible;
            if (MainWindow.kPicStyle == 2)
            {
                ad_img_1.Source = new BitmapImage(new Uri("/gzt_logo/default.png", UriKind.Relative));
            }
            else
            {
                ConsultADPlay?.PlayBottomAd();
            }
        }

        /// <summary>
        /// Maps the picture style to a default bottom ad image: 2, 7 and 8 have their own images, 9
        /// and 0 share one, and any other value gets the generic default. An exception while
        /// building the image is written to the console and gives null.
        /// </summary>
        private ImageSource GetBottomAdDefaultImageSource(int appType)
        {
            ImageSource imageSource;
            try
            {
                if (appType == 2)
                {
                    imageSource = new BitmapImage(new Uri("/gzt_logo/default.png", UriKind.Relative));
                    return imageSource;
                }
                else if (appType == 7)
                {
                    imageSource = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Image/SyneRel/ConsultBottomAd.jpg", UriKind.RelativeOrAbsolute));
                    return imageSource;
                }
                else if (appType == 8)
                {
                    imageSource = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Image/MelbeZa/ConsultBottomAd.jpg", UriKind.RelativeOrAbsolute));
                    return imageSource;
                }
                else if (appType == 9)
                {
                    imageSource = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Image/Empty/ConsultBottomAd.jpg", UriKind.RelativeOrAbsolute));
                    return imageSource;
                }
                else if (appType == 0)
                {
                    imageSource = new BitmapImage(new Uri("pack://SiteOfOrigin:,,,/Image/Empty/ConsultBottomAd.jpg", UriKind.RelativeOrAbsolute));
                    return imageSource;
                }
                else
                {
                    return new BitmapImage(new Uri("/pic/ad_consult_default.png", UriKind.Relative));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Counts fallback reloads after image failures; InitResource sets it back to 0.
        /// </summary>
        private int bottomRetryCount = 0;

        //image加载失败的事件函数
        private void OnImageFailed(object sender, EventArgs e)
        {
            // Each failure reloads the default image and adds one. At 11 the counter goes back to
            // 0 and no reload happens, so a failing default is retried at most 11 times in a row.
            if (bottomRetryCount > 10)
            {
                bottomRetryCount = 0;
                return;
            }
            bottomRetryCount++;
            Image adImage1 = sender as Image;
            adImage1.Source = GetBottomAdDefaultImageSource(MainWindow.kPicStyle);
        }

        /// <summary>
        /// 如果需要播放视频，则调用此方法
        /// </summary>
        public void OpenVideo()
        {
            // The ad isn't started over a visible consultation video.
            if (ConsultGrid.Visibility == Visibility.Visible)
            {
                PelveNo.Instance.WriteLog("OpenVideo -> ConsultGrid.Visibility == Visibility.Visible");
            }
            else
                ConsultADPlay?.PlayVideo();
        }

        /// <summary>
        /// 停止广告播放
        /// </summary>
        public void StopVideo()
        {
            // Only stops the ad player; IsADPlay is managed inside the ad manager.
            ConsultADPlay?.StopPlayVideo();

        }

        /// <summary>
        /// A non-wait notice shows the duration area. A wait notice shows the wait area, but during
        /// quick recipe only after a match change.
        /// </summary>
        public void DisplayNotice(string state, bool isWait = false)
        {
            if (!isWait)
            {
                ShowDuration();
            }
            else if (!IsQuickRecipe)//是否拥有排队信息
            {
                ShowWaitNotice();
            }
            else
            {
                if (IsMatchChange)
                {
                    ShowWaitNotice();
                }
            }
        }

        /// <summary>
        /// Leaving the wait state always works; entering it is ignored during quick recipe or after
        /// a match change.
        /// </summary>
        public void SetWait(bool isWait)
        {
            if (!isWait)
            {
                IsWait = false;
            }
            else
            {
                if (!IsQuickRecipe && !IsMatchChange)
                {
                    IsWait = true;
                }
            }
        }

        /// <summary>
        /// Invoke blocks the caller until the UI thread applies the change; called on the UI
        /// thread, it runs at once.
        /// </summary>
        public void ShowDuration()
        {
            base.Dispatcher.Invoke(new Action(() =>
            {
                duration.Visibility = Visibility.Visible;
                waitNotice.Visibility = Visibility.Hidden;
            }));
        }

        public void ShowWaitNotice()
        {
            base.Dispatcher.Invoke(new Action(() =>
            {
                duration.Visibility = Visibility.Hidden;
                waitNotice.Visibility = Visibility.Visible;
            }));
        }

        public void HideDurationAndWaitNotice()
        {
            base.Dispatcher.Invoke(new Action(() =>
            {
                duration.Visibility = Visibility.Hidden;
                waitNotice.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// 开始咨询计时
        /// </summary>
        public void StartTiming()
        {
            // The tick subtracts startTime from the clock, so missed ticks don't skew the time.
            // For example, a start at 10:00:00 and a tick at 10:01:05 show 00:01:05. The hh format
            // drops whole days.
            if (ConsultDurationTimer == null)
            {
                ConsultDurationTimer = new DispatcherTimer();
                ConsultDurationTimer.Interval = TimeSpan.FromSeconds(1);
                ConsultDurationTimer.Tick += (s, e) =>
                {
                    consultDuration = DateTime.Now - startTime;
                    duration.Text = consultDuration.ToString(@"hh\:mm\:ss");//变化时间
                };
            }
            if (!duration.IsVisible)//如果当前是等待医生接受任务界面
                ShowDuration();
            ConsultDurationTimer.Start();
        }

        /// <summary>
        /// 停止咨询计时
        /// </summary>
        public void StopTiming()
        {
            // Only the text is zeroed; consultDuration keeps its last value and is saved to the
            // flow. ClearResource calls this again and saves the same value again.
            ConsultDurationTimer?.Stop();
            duration.Text = "00:00:00";
            SetFlowResource("durationTimeSpan", consultDuration);
        }

        /// <summary>
        /// Any previous drug window is closed before a new one opens, so at most one is open from
        /// this button.
        /// </summary>
        private void ChooseDrugBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                chooseDrugWnd?.Close();
                chooseDrugWnd = new LORVETRO.UI.View.Views.Home.ChooseDrugWindow();
                ChooseDrugWnd.Show();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ChooseDrugBtn_Click exception=", ex);
            }
        }

        /// <summary>
        /// Builds progress items from the current flow step's sub-nodes, keyed by step number; two
        /// sub-nodes with the same number would make Add throw. The WebSocket binding then runs on
        /// a pool task, and the dispatch login runs in its continuation, always after it.
        /// </summary>
        private void ProgressInit()
        {
            if (isInitProgress)
                return;
            isInitProgress = true;
            ConsultBussinessControl.Instance.ProgressItemDic.Clear();
            DradaRio.Flow.FlowShowNode showInfo = LORVETRO.Flow.FlowControl.FlowDriverManager.Instance.CurrentFlowDriver.CurAssembleFlow.CurrentStepNode.ShowNodeInfo;
            foreach (DradaRio.Flow.FlowShowNode si in showInfo.SubShowNodeInfo)
            {
                ConsultProgressItem item = new ConsultProgressItem((int)si.StepNumber, si.FlowStepName, 0, si.StateDic);
                ConsultBussinessControl.Instance.ProgressItemDic.Add(item.StepIndex, item);
            }
            myConsultProgress.InitDataSource();
            ConsultBussinessControl.Instance.InitProgress();
            Task.Factory.StartNew(ConnectWSWhenNoScan)
                .ContinueWith((p) =>
                {
                    LoginDispatchServer();
                });
        }

        /// <summary>
        /// Only while progress is at step index 1, the countdown is 120 seconds per queued person;
        /// for example a queue of 4 sets 8 minutes.
        /// </summary>
        private void UpdateConsultProgressWaitTime(ConsultSDKCallbackData callbackData)
        {
            if (ConsultBussinessControl.Instance.CurrentItem != null &&
                        ConsultBussinessControl.Instance.CurrentItem.StepIndex == 1)
            {
                int queueTime = 120;//每人等待时间，单位秒
                ConsultBussinessControl.Instance.CurrentItem.QueueCountdown = new TimeSpan(TimeSpan.TicksPerSecond * queueTime * callbackData.int_val);
            }
        }

        /// <summary>
        /// The local doctor list is tried first, then the remote service; any exception is logged
        /// and null is returned.
        /// </summary>
        private DoctorInfo getDoctorInfoByAccount(string account)
        {
            DoctorInfo di = null;
            try
            {
                ConsultDoctorVM.GetDoctorDetail(account, out di);
                if (di == null)
                {
                    getDoctorinfoRemotely(account, ref di);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultPage.xaml.cs  getDoctorInfoByAccount ", ex);
            }
            return di;
        }

        /// <summary>
        /// Returns the first doctor from a one-account remote query, and false when the call fails
        /// or returns no doctors.
        /// </summary>
        private bool getDoctorinfoRemotely(string account, ref DoctorInfo di)
        {
            List<string> accounts = new List<string>();
            accounts.Add(account);
            List<DoctorInfo> doctors = null;
            if (getDoctorinfosRemotely(accounts, ref doctors))
            {
                if (doctors != null && doctors.Count > 0)
                {
                    di = doctors[0];
                    return true;
                }
                else PelveNo.Instance.WriteLog("ConsultPage.xaml.cs  getDoctorinfoRemotely doctors == null || doctors.Count = 0");
            }
            return false;
        }

        /// <summary>
        /// A nonzero service return code counts as failure; the doctors list may still have been
        /// set by the call.
        /// </summary>
        private bool getDoctorinfosRemotely(List<string> accounts, ref List<DoctorInfo> doctors)
        {
            var rtv = DradaRio.Service.APPMWebService.Instance.GetDoctorsDetails(accounts, ref doctors);
            if (rtv != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("ConsultPage getDoctorinfoRemotely rtv={0},doctors.count={1}", rtv, doctors?.Count));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on thread-pool threads every 6 seconds with a blocking service call. Only the first
        /// tick that finds a signature swaps the flag to 1, disposes the timer and starts the
        /// prescription.
        /// </summary>
        private void getSignatureStatusTimer_Elapsed(object sender)
        {
            if (IsSignature() && Interlocked.Exchange(ref signatureHandled, 1) == 0)
            {
                getSignatureStatusTimer?.Dispose();
                prescription.HideWaitDoctorConfirmPrompt();
                StartPrescription();
            }
        }

        /// <summary>
        /// Sends kTaskId as the businessId; a result of exactly 1 means signed, and any exception
        /// counts as not signed.
        /// </summary>
        private bool IsSignature()
        {
            LORVETRO.Trade.APPMWebService.Entries.GetSignatureStatusParam param = new LORVETRO.Trade.APPMWebService.Entries.GetSignatureStatusParam
            {
                businessId = kTaskId
            };
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<int> rsp = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<int>();
            try
            {
                int rtv = getSignatureStatus(param, ref rsp);
                if (rtv == 1) return true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("获取药师签名失败", ex);
            }
            return false;
        }

        /// <summary>
        /// 获取处方状态(药师是否已签名 1-成功 other-失败)
        /// </summary>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        public int getSignatureStatus(LORVETRO.Trade.APPMWebService.Entries.GetSignatureStatusParam req,
            ref LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<int> rsp)
        {
            // Calls the trade service resolved through the IoC factory. Requests and responses are
            // logged on an error code or a signed result, and rsp.result is returned whatever the
            // resultCode.
            LORVETRO.Trade.Interface.ITradeInterface Imp = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
            Imp.ExcTrade("APPMWebService", "getSignatureStatus", req, ref rsp);
            if (rsp.resultCode != 0 || rsp.result == 1)
            {
                PelveNo.Instance.WriteLog("获取药师签名状态 req: " + JsonConvert.SerializeObject(req));
                PelveNo.Instance.WriteLog("获取药师签名状态 rsp: " + JsonConvert.SerializeObject(rsp));
            }
            return rsp.result;
        }

        /// <summary>
        /// Invoke keeps the caller waiting until the ad is opened, unless the user closed it, and
        /// the audit is started on the UI thread.
        /// </summary>
        private void StartAudit()
        {
            base.Dispatcher.Invoke(new Action(() =>
            {
                if (!IsADPlay && !IsManualCloseAd)
                {
                    PelveNo.Instance.WriteLog("ConsultPage.cs 审方过程中播放广告 OpenVideo");
                    OpenVideo();//审方时打开广告页面
                }
                prescription.StartAudit();
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// 开始审核处方
        /// </summary>
        private void StartPrescription()
        {
            // When an audit is needed, the consult type changes so later SDK callbacks are
            // dropped, and the step timeout is armed. Otherwise the page moves on right away,
            // forward or back per IsStartTaskOnNext.
            if (IsCanCheckPrescription())
            {
                ConsultBusinessDmn.Instance.ConsultType = ValmeViaType.FT_BUSINESS_LOGIN;//变成登陆业务  挂起相关
                IsTimeOverStart = true;
                StartAudit();
            }
            else
            {
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsStartTaskOnNext == 1)//处方审核通过后返回咨询自动进入下一步
                        this.OnNextRequest();
                    else
                        this.OnReturnRequest();
                }), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// 处方是否需要审核
        /// </summary>
        /// <returns></returns>
        private bool IsCanCheckPrescription()
        {
            // An audit needs three things: a doctor without the BramedexConsult flag,
            // IsPrescriptionCheck set to 1, and at least one drug on the view model's
            // prescription.
            if (vm != null && vm.DoctorInfo != null && vm.DoctorInfo.BramedexConsult)
            {
                PelveNo.Instance.WriteLog("审方  BramedexConsult==true  不审方");
                return false;
            }

            if (IsPrescriptionCheck != 1)
            {
                PelveNo.Instance.WriteLog("审方  IsPrescriptionCheck != 1  不审方");
                return false;
            }

            if (!(vm?.PrescriptionData?.Drugs?.Count > 0))
            {
                PelveNo.Instance.WriteLog("审方  Drugs.Count<0 不审方");
                return false;
            }
            return true;
        }

        /// <summary>
        /// With IsGetDoctorSignatureStatus 1 and an audit needed, the flag is reset and a timer is
        /// started with due time 0, so the first check runs at once and then every 6 seconds, while
        /// a wait prompt is shown. Otherwise the prescription step starts directly.
        /// </summary>
        private void StartGetSignatureStatusTimerOrStartPrescription()
        {
            if (SystemParasContainer.Instance["IsGetDoctorSignatureStatus"] == 1)//后台配置->获取医生签名，否则不获取
            {
                PelveNo.Instance.WriteLog("审方 后台配置 IsGetDoctorSignatureStatus==1 获取医生签名");
                if (IsCanCheckPrescription())
                {
                    Interlocked.Exchange(ref signatureHandled, 0);
                    getSignatureStatusTimer = new System.Threading.Timer(new System.Threading.TimerCallback(getSignatureStatusTimer_Elapsed), null, 0, 6000);
                    prescription.DisplayWaitDoctorConfirmPrompt();
                }
                else
                {
                    StartPrescription();
                }
            }
            else
            {
                StartPrescription();
            }
        }

        /// <summary>
        /// The timer is created on first use, and the posted start runs after any earlier posted
        /// stop. On timeout the prompt and 30-second return to home happen only if talk never
        /// started.
        /// </summary>
        private void StartConnectionTimeOutCount()
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (BackWhenConnectionTimeOutTimer == null)
                {
                    BackWhenConnectionTimeOutTimer = new DispatcherTimer();
                    BackWhenConnectionTimeOutTimer.Interval = TimeSpan.FromSeconds(1);
                    BackWhenConnectionTimeOutTimer.Tick += (s, e) =>
                    {
                        if ((--TimeOutCount) < 0)
                        {
                            StopConnectionTimeOutCount();
                            if (!IsStartTask)
                            {
                                PromptWindow2.Instance.SetPromptText("网络连接失败，请重新发起咨询", true, "确定");
                                ToHomePageAfter30S();
                            }
                        }
                    };

                }
                BackWhenConnectionTimeOutTimer?.Start();
            }));
        }

        /// <summary>
        /// Resetting to 120 here gives every restart a full window.
        /// </summary>
        private void StopConnectionTimeOutCount()
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                BackWhenConnectionTimeOutTimer?.Stop();
                TimeOutCount = 120;
            }));
        }

        /// <summary>
        /// 离线后弹窗处理
        /// </summary>
        public void OffLineChangeDoctorHander()
        {
            // Opens a new transfer window on each call and replaces the reference to the previous
            // one, so only the newest can be closed by CloseDoctorOfflineTransferWnd.
            doctorOfflineTransfer = new DoctorOfflineTransferWindow();
            doctorOfflineTransfer.Show();
        }

        private DoctorOfflineTransferWindow doctorOfflineTransfer;
        public void CloseDoctorOfflineTransferWnd()
        {
            if (doctorOfflineTransfer != null)
            {
                doctorOfflineTransfer.Close();
                doctorOfflineTransfer = null;
            }
        }

        /// <summary>
        /// 发送咨询过程中上传的图片链接给医生
        /// </summary>
        private void PushCasePicsToPharmacist()
        {
            // Sends each case picture from the "casePics" flow list to the doctor. An exception
            // stops the remaining pictures and is swallowed.
            if (kInTask)
            {
                try
                {
                    System.Collections.Generic.List<string> caseList = GetFlowResource("casePics") as System.Collections.Generic.List<string>;
                    if (caseList != null)
                    {
                        foreach (string imgUrl in caseList)
                        {
                            SendPicUrlToDoct(imgUrl);
                        }
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// A picture is sent only after its database record succeeds. The payload is the URL, a
        /// newline and the picId, with "0" for an empty id; for example "u\n42".
        /// </summary>
        private void SendPicUrlToDoct(string imgUrl)
        {
            string picId = null;
            if (!SavePicUrlToDB(imgUrl, ref picId)) return;

            picId = string.IsNullOrEmpty(picId) ? "0" : picId;
            string pushStr = string.Format("{0}\n{1}", imgUrl, picId);
            LORVETRO.Device.VideoSdk.ConsultSdk.CustomSendFileParam(pushStr);
        }

        // 把上传处方影像插入到数据库中
        private bool SavePicUrlToDB(string imgUrl, ref string picId)
        {
            // Success needs both a zero return from UploadPicPath, called with the current
            // prescription TaskId, and a non-null picId in the response.
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.UploadPicRes res = null; bool isSucc = false;
            if (APPMWebService.GetInstance().UploadPicPath(imgUrl, DradaRio.Prescription.PrescriptionData.Instance.TaskId, ref res) != 0)
                PelveNo.Instance.WriteLog(string.Format("上传处方写入数据库记录失败, imgUrl:{0}", imgUrl));
            else if (res?.picId == null)
                PelveNo.Instance.WriteLog("上传处方写入数据库返回结果失败, imgUrl:" + imgUrl);
            else
            {
                picId = res.picId;
                isSucc = true;
            }
            return isSucc;
        }

        /// <summary>
        /// Shows the consultation video area on request through the "ShowVideoArea" message.
        /// </summary>
        private void ShowVideoArea(object obj)
        {
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                ConsultGrid.Visibility = Visibility.Visible;//视频打开以后将大的视频区域显示出来
            }));
        }

        /// <summary>
        /// 推送药品给医生
        /// </summary>
        private void PushDrugToPharmacist()
        {
            // Pushes drugs only during talk and only when there are selected drugs or Chinese
            // prescription drugs. Chain and store ids are filled from cached request data when
            // negative, patient fields are copied, and the whole SelectedDrugDmn instance is sent
            // as JSON. A result of 0 or more counts as success.
            if (!kInTask) return;
            if ((SelectedDrugDmn.Instance.Drugs != null && SelectedDrugDmn.Instance.Drugs.Count > 0)
                 || DrugDmn.Instance.ChinesePresDrugs != null)
            {
                long chainId = 0;
                long storeId = 0;
                if (SelectedDrugDmn.Instance.ChainId < 0 && long.TryParse(LORVETRO.Trade.RequestCachData.Instance.chainId, out chainId))
                    SelectedDrugDmn.Instance.ChainId = chainId;
                if (SelectedDrugDmn.Instance.StoreId < 0 && long.TryParse(LORVETRO.Trade.RequestCachData.Instance.storeID, out storeId))
                    SelectedDrugDmn.Instance.StoreId = storeId;

                SelectedDrugDmn.Instance.Sex = UserInfoDmn.Instance.Sex.ToString();
                SelectedDrugDmn.Instance.Weight = UserInfoDmn.Instance.Weight;
                SelectedDrugDmn.Instance.CustName = UserInfoDmn.Instance.custName;
                SelectedDrugDmn.Instance.Age = UserInfoDmn.Instance.Age.ToString();
                SelectedDrugDmn.Instance.chinesePresDrugs = DrugDmn.Instance.ChinesePresDrugs;
                string val = JsonDeal.ObjectToJson(SelectedDrugDmn.Instance);
                PelveNo.Instance.WriteLog("ConsultController.PharmacistPushDrug json=" + val);
                int result = LORVETRO.Device.VideoSdk.ConsultSdk.CustomSendCustomMsg(val);
                PelveNo.Instance.WriteLog(string.Format("VideoConsultImp PharmacistPushDrug result={0}", result));
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (result >= 0)
                    {
                        PromptWindow2.Instance.SetPromptText("提交药品成功！", null, null);
                    }
                    else
                    {
                        PromptWindow2.Instance.SetPromptText("提交药品失败！", null, null);
                    }
                });
            }
            else
            {
                PelveNo.Instance.WriteLog("ConsultPage.xaml.cs PushDrugToPharmacist SelectedDrugs == null || SelectedDrugs.Count < 0");
            }
        }

        /// <summary>
        /// Waits the given milliseconds through TaskUtil and then runs the action on this page's
        /// dispatcher.
        /// </summary>
        private void DelayExecution(int milliSeconds, Action action)
        {
            SyreTia.Utility.TaskUtil.DelayExecution(milliSeconds, () =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    action.Invoke();
                }));
            });
        }
    }
}
