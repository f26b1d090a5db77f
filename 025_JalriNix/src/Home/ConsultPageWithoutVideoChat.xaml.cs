/*
 * Runs one step of a consult flow that plays a recorded doctor video in place of a live call, then
 * hands off to the pharmacist audit. InitResource resets the shared flags, subscribes to SDK
 * callbacks and the ShowVideoArea message, and loads the store's drug list. Page_Loaded then
 * publishes the video window handles and, once per run, builds the progress bar, starts the auto
 * video and fetches fuller doctor details. Ending the consult, by the End button or when the video
 * finishes, goes through EndConsultThread and a worker task to an optional signature poll and then
 * the audit. ClearResource undoes the setup, and state is shared through static flags and several
 * singletons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views;
using System.Windows.Threading;

using System.Threading.Tasks;
using LORVETRO.Device.VideoSdk;
using System.Collections.ObjectModel;
using DradaRio;
using LORVETRO.UCtrl.Progress;
using SyreTia.Log;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using BriviNex.VisualCall;
using DradaRio.Business;
using DradaRio.Store;
using DradaRio.SysPara;
using System.Xml.Schema;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Linq;

using DradaRio.Prescription;
using System.Threading;
using JalriNix.Common;
using DradaRio.User;
using LORVETRO.UI.View;
using Newtonsoft.Json;
using LORVETRO.Trade.ReciveSerImp;
using GalaSoft.MvvmLight.Messaging;
using AForge.Video.DirectShow;

namespace JalriNix.Home
{
	/// <summary>
	/// ConsultPageWithoutVideoChat.xaml 的交互逻辑
	/// </summary>
	public partial class ConsultPageWithoutVideoChat : StepNodeBase
	{
		/// <summary>
		/// 云药管家自动视频云端返回的数据类型
		/// </summary>
		public ChooseCVideoDoctorData CVideoDoctorData
		{
			get
			{
				// The as-cast yields null when the resource holds another type, so a missing or
				// wrong resource both give null; StartAutoVideo reads filePath from it inside a
				// try, so that case ends up in its catch.
				ChooseCVideoDoctorData cVideoDoctorData = null;
				object resource = GetFlowResource("CVideoDoctorData");
				if (resource != null)
				{
					cVideoDoctorData = resource as ChooseCVideoDoctorData;
				}

				return cVideoDoctorData;
			}
		}

		public DoctorInfo DoctorInfo
		{
			get
			{
				// The hard cast sits inside the try, so a resource of the wrong type is swallowed
				// and null is returned, the same as a missing one. Each read fetches the flow
				// resource again, so reads after GetDocrotInfo replaces it see the new object.
				DoctorInfo docInfo = null;
				try
				{
					object data = GetFlowResource("DoctorInfo");
					if (data != null) docInfo = (DoctorInfo)data;
				}
				catch (Exception ex)
				{
				}

				return docInfo;
			}
		}

		private ConsultPageWithoutVideoChatDataContext data;
		public ConsultPageWithoutVideoChat()
		{
			InitializeComponent();
			// This object later receives DoctorInfo in Page_Loaded and PrescriptionData in
			// CopyDataToPrescription.
			data = new ConsultPageWithoutVideoChatDataContext();
			DataContext = data;

			#region 适应屏幕分辨率调整控件位置

			// 动态调整窗口大小
			if (SystemParameters.PrimaryScreenWidth >= 1366)
			{
				// Screens at least 1366 pixels wide get a 508 right column, a 432 video row, a 142
				// control row and no filler row. Narrower screens get 404, 420, 176 and a 20-pixel
				// NullRow.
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
			#endregion

			// Only ad_img_1 is wired to OnImageFailed, which swaps in the bundled default picture.
			ad_img_1.ImageFailed += OnImageFailed;

			prescription.ParentControl = this;
		}
		/// <summary>
		/// 咨询关闭（结束任务与退出登录操作等）
		/// </summary>
		private void ConsultClose()
		{
			// Hiding the grid is posted to the dispatcher because ConsultClose is also called from
			// the worker task in EndButtonThreadFun. The SDK calls then run on the caller's thread
			// in the order shown.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				ConsultGrid.Visibility = Visibility.Hidden;
			}));
			///结束视频连接
			ConsultSdk.CustomStopVideoIntercom();
			///关闭广播通道
			ConsultSdk.CustomCloseUdpConnection();
			///结束任务
			ConsultSdk.CustomEndTask();
			///退出登录
			ConsultSdk.CustomLogout();
		}

		//程序启动完成时，先拒绝所有的任务，防止有未接机的问题
		static bool isStartTask = false;
		/// <summary>
		/// Static, so every instance of this page shares it. InitResource clears it, StartAutoVideo
		/// sets it once the auto video starts, and EndButton_Click and StartPrescription branch on
		/// it.
		/// </summary>
		public static bool IsStartTask
		{
			get { return isStartTask; }
			set { isStartTask = value; }
		}

		//（核心变量）标志进行远程审方的状态（For 日志使用）
		public static bool kInTask
		{
			// The value lives on the ConsultBusinessDmn singleton rather than in this class.
			// Setting it to true also closes the QR code popup on the main consult page; setting
			// it to false only stores the value.
			get { return ConsultBusinessDmn.Instance.kInTask; }
			set
			{
				ConsultBusinessDmn.Instance.kInTask = value;
				if (ConsultBusinessDmn.Instance.kInTask)
				{
					// The popup check is marshalled to the main consult page's dispatcher, so it
					// runs on that page's UI thread whichever thread sets the flag.
					MainWindow.kConsultPage.Dispatcher.BeginInvoke(new Action(() =>
					{
						//监测到医生已接入,二维码弹出框消失
						if (MainWindow.kConsultPage.ButtonModePopupGrid.Visibility == Visibility.Visible)
						{
							MainWindow.kConsultPage.qrcodePopup.IsOpen = false;
						}
					}));
				}
			}
		}


		#region 审方计时
		/// <summary>
		/// 计时
		/// </summary>
		private DispatcherTimer ConsultDurationTimer;
		/// <summary>
		/// Both fields start at DateTime's default value. StartTiming resets both to now, each tick
		/// moves endTime forward, and EndConsultThread stores the difference as the consult
		/// duration.
		/// </summary>
		private DateTime startTime = new DateTime();
		private DateTime endTime = new DateTime();
		#endregion

		#region 页面开启

		/// <summary>
		/// 开始咨询，恢复界面状态并检查摄像头
		/// </summary>
		public void StartConsult()
		{
			// Puts the buttons in the in-consult state. back_btn becomes visible again only in
			// EndButtonThreadFun, after the consult has ended.
			EndButton.Visibility = Visibility.Visible;
			back_btn.Visibility = Visibility.Hidden;
			EndButton.IsEnabled = true;
			duration.Text = "00:00:00";
			ShowDuration();
			prescription.PageInit();

			// Counts DirectShow video input devices. A machine whose only device is named VDeskCam
			// is treated as having no camera. The prompt only informs the user; the consult
			// carries on either way.
			FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
			if (videoDevices.Count <= 0)
			{
				PromptWindow2.Instance.SetPromptText("未找到摄像头", true, "确定", null);
			}
			else if (videoDevices.Count == 1)
			{
				//只有虚拟摄像头
				if (videoDevices[0].Name == "VDeskCam")
					PromptWindow2.Instance.SetPromptText("未找到摄像头", true, "确定", null);
			}
		}

		private void PromptAndBack(string promptStr)
		{
			PromptWindow2.Instance.SetPromptText(promptStr, true, "确定", null);
			ToHomePageAfter30S();
		}

		private void ToHomePageAfter30S()
		{
			MainWindow.ToHomePageAfter30S(null);
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			// Ad statistics are cleared on every load and saved in Page_Unloaded. When kPicStyle
			// is 2, the bottom area shows a fixed logo instead of playing ads.
			ConsultADPlay?.ClearAdStat();
			grid_bottomAd.Visibility = Visibility.Visible;
			// 底部图片广告
			if (MainWindow.kPicStyle != 2)
				PlayBottomAd();
			else
				ad_img_1.Source = new BitmapImage(new Uri("/gzt_logo/default.png", UriKind.Relative));

			// The window handles of the remote and local video hosts are published to the flow;
			// OpenLocalVideo passes the same handles to the SDK.
			SetFlowResource("RemoteView", remote.Handle);
			SetFlowResource("LocalView", local.Handle);
			// Takes the flow's current doctor. If GetDocrotInfo later stores a fuller record, this
			// copy is not refreshed here.
			data.DoctorInfo = DoctorInfo;
			// Guarded by isRunOnce, so a second Loaded event before the next InitResource does
			// nothing.
			RunOnceAfterLoad();
		}

		private void Page_Unloaded(object sender, RoutedEventArgs e)
		{
			ConsultADPlay?.StopBottomAd();
			ConsultADPlay?.SaveAdStatisticsResult();
		}

		#endregion

		#region 咨询步骤跳转控制
		/// <summary>
		/// 咨询下一步
		/// </summary>
		public override void OnNextRequest()
		{
			// Moves forward in assemble-flow mode; the jump result is not checked.
			bool jumpResult = OnStepRedrectEvent(DradaRio.Flow.FlowRedrectDirectionEnum.ForeWard, DradaRio.Flow.FlowRedrectMode.AssembleFlowMode);
		}
		#endregion
		
		#region 重写基类方法

		public override void InitResource()
		{
			base.InitResource();
			// Removing the handler before adding it keeps a single subscription when InitResource
			// runs again on the same page. The ShowVideoArea registration below follows the same
			// pattern.
			ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
			ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
			// Resets the per-run state: RunOnceAfterLoad may run again, the time-over check is off
			// and no task has started.
			isRunOnce = false;
			IsTimeOverStart = false;
			IsStartTask = false;
			//清空未处理的exe异常弹框、医生不在线的弹框
			PromptWindow2.Instance.Init();
			PromptWindow2.Instance.Hide();
			PromptWindow4.CloseAll();
			
			// Both areas start hidden. StartAutoVideo shows the consult grid, and only
			// ShowVideoArea shows the live-video host.
			windowsFormsHost1.Visibility = Visibility.Hidden;
			ConsultGrid.Visibility = Visibility.Hidden;
			
			StartConsult();

			// Sends a null payload on the ChooseDrugVM_ClearResource token so its listeners reset.
			// The ShowVideoArea message lets another part of the program switch from the auto
			// video to the live video area.
			Messenger.Default.Send<string>(null, "ChooseDrugVM_ClearResource");
			Messenger.Default.Unregister<object>(this, "ShowVideoArea", new Action<object>(ShowVideoArea));
			Messenger.Default.Register<object>(this, "ShowVideoArea", new Action<object>(ShowVideoArea));

			#region 初始化广告信息

			// Hands the page's image, media element and video ad container to the ad manager
			// singleton, which the ConsultADPlay property reads from.
			ConsultADPlayMananger.Instance.SetImageObj(this.ad_img_1);
			ConsultADPlayMananger.Instance.SetMediaElementObj(this.mediaElement);
			ConsultADPlayMananger.Instance.SetVideoAdParentControl(this.adGrid);
			#endregion

			//判断是否是贵州优惠，优惠使用专用渠道请求医生，不需要获取药品清单
			if (ConsultBusinessDmn.Instance.IsGuiZhouInsuranceBusiness)
			{
				//2.5.7版本新增，贵州优惠使用的处方清单
				StoreInfoDmn.Instance.SupportCfgList.Clear();
			}
			else
			{
				//获取商品清单，本地显示
				if (StoreInfoDmn.Instance.SupportCfgList == null || StoreInfoDmn.Instance.SupportCfgList.Count == 0)
				{
					try
					{
						// The list is fetched only when the cached list is null or empty. On a
						// zero return, the list and the two virtual chain ids are cached on
						// StoreInfoDmn. A non-zero return or any exception shows the failure
						// prompt and returns from the step.
						LORVETRO.Trade.APPMWebService.Entries.RequestEntry.StoreSupportCfg req = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.StoreSupportCfg();
						int retValue = DradaRio.Service.APPMWebService.Instance.GetStoreSupportCfg(ref req);
						if (retValue == 0)
						{
							StoreInfoDmn.Instance.SupportCfgList = req.codeList;
							StoreInfoDmn.Instance.VirtChainId = req.virtualChainId;
							StoreInfoDmn.Instance.virtualMedicalInsuranceChainId = req.virtualMedicalInsuranceChainId;
						}
						else
						{
							//未获取配置列表
							LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("获取药品清单数据失败,请重新发起咨询!", false, "", null);
							OnReturnRequest();
						}
					}
					catch
					{
						//未获取配置列表
						LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance2.SetPromptText("获取药品清单数据失败,请重新发起咨询!", false, "", null);
						OnReturnRequest();
					}
				}
				// Resets the duration text to 00:00:00 and hides it. This runs only on the
				// non-Guizhou branch, even after a failed fetch.
				StopTiming();
			}
		}
		public override void ClearResource()
		{
			// Unsubscribes first. The UI teardown is then posted at Normal priority, so it runs
			// after any work already queued on the dispatcher.
			base.ClearResource();
			// 注销视频咨询全局状态监听
			ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
			//注销广播消息
			Messenger.Default.Unregister<object>(this, "ShowVideoArea", new Action<object>(ShowVideoArea));
			//防止主线程未执行完StartConsult方法
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				if (IsADPlay)
				{
					PelveNo.Instance.WriteLog("ClearResource  StopVideo");
					StopADVideo();
				}
	
				StopTiming();
				StopAutoVideo();

				if (doctorOfflineTransfer != null && doctorOfflineTransfer.Visibility == Visibility.Visible)
				{
					doctorOfflineTransfer.Visibility = Visibility.Collapsed;
				}
				//清空未处理的exe异常弹框、医生不在线的弹框
				PromptWindow2.Instance.Init();
				PromptWindow2.Instance.Hide();
			}), DispatcherPriority.Normal);
			// These lines run at once on the calling thread, before the posted block: the SDK
			// session is closed, the audit ended, the task flag cleared, the selected drugs
			// emptied, the HTTP receiver closed and the signature poll stopped.
			UserInfoDmn.Instance.openId = ""; //防止患者剩余时间点击返回按钮返回登录界面导致无法进入登陆
			ConsultClose();
			prescription.EndAudit();  //结束审方
			kInTask = false;    //不在任务中
			if (SelectedDrugDmn.Instance.Drugs != null)
				SelectedDrugDmn.Instance.Drugs.Clear();//清空已选商品列表
			HttpWebRevImp.Instance.Close();
			// Disposing the timer stops further polling. signatureHandled is reset only when a new
			// poll starts.
			getSignatureStatusTimer?.Dispose(); //结束获取签名状态
			prescription.HideWaitDoctorConfirmPrompt();
			HideDuration();
		}
		public override void TimeOverEvent()
		{
			// Only closes the SDK session; it makes no UI change and does not navigate.
			ConsultClose();
		}
		public override bool IsTimeOverStart
		{
			get
			{
				// True only when the flag has been set and no task is in progress.
				// StartPrescription sets the flag after the consult ends, and InitResource clears
				// it.
				if (_IsTimeOverStart == true && kInTask == false) //加上kInTask == false 为了防止用户输入有问题而不停的alertmessage
					return true;
				else
					return false;
			}
			set { _IsTimeOverStart = value; }

		}
		#endregion

		bool isRunOnce = false;
		/// <summary>
		/// 只执行一次的操作在页面load之后执行
		/// </summary>
		private void RunOnceAfterLoad()
		{
			if (isRunOnce)
				return;
			isRunOnce = true;
			// The progress steps are built first on the UI thread. The auto video sequence and the
			// doctor lookup then run on separate background tasks.
			ProgressInit();
			StartAutoVideo();
			Task.Factory.StartNew(() => { GetDocrotInfo(); });
		}
		/// <summary>
		/// Runs on a worker task. It skips when no doctor account is known and overwrites the
		/// flow's DoctorInfo only when the lookup succeeds.
		/// </summary>
		private void GetDocrotInfo()
		{
			//获取医生更详细信息
			if (string.IsNullOrEmpty(DoctorInfo?.account)) return;
			DoctorInfo doc = null;
			if (DradaRio.Doctor.DoctorDmn.Instance.GetDoctorInfo(DoctorInfo.account, ref doc))
				SetFlowResource("DoctorInfo", doc);
		}

		#region 药店端播放视频广告

		/// <summary>
		/// 是否手动关闭了广告，意思是不播放视频
		/// </summary>
		public bool IsManualCloseAd
		{
			// Held by the ad manager singleton rather than by the page, like IsADPlay and the
			// player below.
			get { return ConsultADPlayMananger.Instance.IsManualCloseAd; }
			set { ConsultADPlayMananger.Instance.IsManualCloseAd = value; }
		}

		public bool IsADPlay
		{
			get { return ConsultADPlayMananger.Instance.IsADPlay; }
			set { ConsultADPlayMananger.Instance.IsADPlay = value; }
		}

		public IConsultADPlay ConsultADPlay
		{
			get
			{
				return ConsultADPlayMananger.Instance.ConsultADPlayer;
			}
		}

		/// <summary>
		/// 用户主动点击关闭广告
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CloseAd_Click(object sender, RoutedEventArgs e)
		{
			// Recording the manual close makes StartAudit skip starting the video ad later.
			IsManualCloseAd = true;
			StopADVideo();
		}

		/// <summary>
		/// 播放视频广告
		/// </summary>
		public void OpenADVideo()
		{
			// Does not start the video ad while the consult grid is visible, so the ad does not
			// cover the video area.
			if (ConsultGrid.Visibility == Visibility.Visible)
			{
				PelveNo.Instance.WriteLog("OpenVideo -> ConsultGrid.Visibility == Visibility.Visible");
				return;
			}
			ConsultADPlay?.PlayVideo();
		}

		/// <summary>
		/// 关闭视频广告
		/// </summary>
		public void StopADVideo()
		{
			ConsultADPlay?.StopPlayVideo();
		}
		#endregion

		#region 底部扫码推荐区域

		/// <summary>
		/// 播放广告
		/// </summary>
		private void PlayBottomAd()
		{
			if (!grid_bottomAd.IsVisible)
				grid_bottomAd.Visibility = Visibility.Visible;

			ConsultADPlay?.PlayBottomAd();
		}
		/// <summary>
		/// 底部图片显示失败，要显示默认图片
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnImageFailed(object sender, EventArgs e)
		{
			// Assumes the sender is an Image; only ad_img_1 raises this handler.
			Image image = sender as Image;
			image.Source = new BitmapImage(new Uri("/pic/ad_default.png", UriKind.Relative));
		}
		#endregion

		#region 进度条数据初始化
		private void ProgressInit()
		{
			#region 步骤条标示
			// Rebuilds the shared progress dictionary from the sub-nodes of the current step's
			// show node, keyed by step number, with each item starting at state 0. Dictionary.Add
			// throws if two sub-nodes share a step number.
			ConsultBussinessControl.Instance.ProgressItemDic.Clear();
			DradaRio.Flow.FlowShowNode fsn = LORVETRO.Flow.FlowControl.FlowDriverManager.Instance.CurrentFlowDriver.CurAssembleFlow.CurrentStepNode.ShowNodeInfo;
			foreach (DradaRio.Flow.FlowShowNode subFsn in fsn.SubShowNodeInfo)
			{
				ConsultProgressItem pt = new ConsultProgressItem((int)subFsn.StepNumber, subFsn.FlowStepName, (int)0, subFsn.StateDic);
				ConsultBussinessControl.Instance.ProgressItemDic.Add(pt.StepIndex, pt);
			}
			myConsultProgress.InitDataSource();
			ConsultBussinessControl.Instance.InitProgress();
			#endregion
		}
		#endregion

		#region 计时操作
		/// <summary>
		/// 开始计时
		/// </summary>
		public void StartTiming()
		{
			// The timer is created once and reused. Its ticks run on the UI thread. Each call
			// restarts the count from zero: a start at 10:00:00 and a tick at 10:01:05 shows
			// 00:01:05. Because hh holds only the hours part, 25 hours would show as 01.
			if (ConsultDurationTimer == null)
			{
				ConsultDurationTimer = new DispatcherTimer();
				ConsultDurationTimer.Interval = TimeSpan.FromSeconds(1);
				ConsultDurationTimer.Tick += new EventHandler((s, e) =>
				{
					endTime = DateTime.Now;
					duration.Text = (endTime - startTime).ToString(@"hh\:mm\:ss");
				});
			}
			if (!duration.IsVisible)
				ShowDuration();
			startTime = DateTime.Now;
			endTime = DateTime.Now;
			ConsultDurationTimer.Start();
		}

		#region 药师端药店咨询计时
		public void ShowDuration()
		{
			// Posted to the dispatcher so callers on any thread can use it; it also hides the
			// waiting notice.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				duration.Visibility = Visibility.Visible;
				//每次启动之前都恢复成等待实例状态
				waitNotice.Visibility = Visibility.Hidden;
			}));
		}
		public void HideDuration()
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				duration.Visibility = Visibility.Hidden;
			}));
		}
		#endregion

		/// <summary>
		/// 结束计时
		/// </summary>
		public void StopTiming()
		{
			// Stops the timer without disposing it, so StartTiming can restart the same instance.
			if (ConsultDurationTimer != null)
				ConsultDurationTimer.Stop();
			duration.Text = "00:00:00";
			HideDuration();
		}

		#endregion

		private void back_btn_Click(object sender, RoutedEventArgs e)
		{
			// The grid is hidden before the check, so declining the confirmation returns with the
			// grid already hidden. After confirming, or when no audit is running, the button is
			// disabled. The flow then goes to the next step if IsStartTaskOnNext is 1, or home
			// otherwise.
			PelveNo.Instance.WriteLog(string.Format("back_btn_Click kInTask={0}", kInTask));
			ConsultGrid.Visibility = Visibility.Hidden;

			if (PrescriptionControl.InRecipeCheck)
			{
				if (ChoiceWindow.Instance.Display("正在进行审方业务，是否结束审方？", Application.Current.MainWindow, "系统提示"))
				{
					ConsultSdk.CustomEndTask();
					ConsultSdk.CustomLogout();
					prescription?.PopupHiden();
				}
				else
				{
					//正在审方，不结束，直接返回
					return;
				}
			}
			prescription?.PopupHiden();
			back_btn.IsEnabled = false;
			PelveNo.Instance.WriteLog(string.Format("back_btn_Click IsStartTaskOnNext={0}", IsStartTaskOnNext));
			if (IsStartTaskOnNext == 1)
			{
				//跳转到下个步骤
				OnNextRequest();
			}
			else
				OnGoHomeRequest();
		}

		#region 结束咨询按钮

		/// <summary>
		/// 点击结束咨询
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EndButton_Click(object sender, RoutedEventArgs e)
		{
			// There are three outcomes: a running task ends through EndConsultThread; a started
			// but finished task moves on according to IsStartTaskOnNext; and a task that never
			// started returns from the step.
			PelveNo.Instance.WriteLog(string.Format("EndButton_Click kInTask={0}", kInTask));
			ConsultGrid.Visibility = Visibility.Hidden;
			//是否启动业务
			if (IsStartTask)
			{
				if (kInTask)
				{
					EndConsultThread();
				}
				else
				{
					//跳转到下个步骤
					if (IsStartTaskOnNext == 1)
						OnNextRequest();
					else
						OnReturnRequest(); // 该方法里会释放当前步骤资源（即 包括VM重新创建），不受跳转方式影响。
				}
			}
			else
			{
				OnReturnRequest(); // 该方法里会释放当前步骤资源（即 包括VM重新创建），不受跳转方式影响。
			}
		}

		/// <summary>
		/// Runs on the UI thread, from the End button or when the auto video ends. endTime is the
		/// last tick, so the stored duration can be up to a second short: with a start at 10:00:00
		/// and a last tick at 10:03:20, it stores 00:03:20. The SDK shutdown is left to a worker
		/// task, and End is disabled.
		/// </summary>
		public void EndConsultThread()
		{
			//通知结束任务
			ConsultBussinessControl.Instance.DoctorDoNext(2, 99);

			kInTask = false;
			StopTiming();
			//停止播放自动视频
			StopAutoVideo();

			SetFlowResource("durationTimeSpan", endTime - startTime);

			Task.Factory.StartNew(new Action(EndButtonThreadFun));
			EndButton.IsEnabled = false;
		}

		/// <summary>
		/// 点击结束咨询的 线程函数
		/// </summary>
		private void EndButtonThreadFun()
		{
			// Runs on a worker task, so the button swap is posted to the dispatcher. It runs
			// before the signature step, which may block on polling.
			ConsultClose();

			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				EndButton.Visibility = Visibility.Hidden;
				back_btn.IsEnabled = true;
				back_btn.Visibility = Visibility.Visible;
			}));

			//开启等待签名状态的timer
			StartGetSignatureStatusTimerOrStartPrescription();
		}

		#endregion

		#region 审方操作
		/// <summary>
		/// 是否进行审方操作
		/// </summary>
		public int IsPrescriptionCheck
		{ //获取审方结果
			get
			{
				// Parses the string form of the flow resource. A missing or non-numeric value
				// gives 0; for example, "1" gives 1. IsStartTaskOnNext below works the same way.
				int retValue = 0;
				object obj = GetFlowResource("IsPrescriptionCheck");
				if (obj != null)
					int.TryParse(obj.ToString(), out retValue);
				return retValue;
			}
		}
		/// <summary>
		/// 是否进行咨询操作
		/// </summary>
		public int IsStartTaskOnNext
		{ //获取上次咨询返回结果
			get
			{
				int retValue = 0;
				object obj = GetFlowResource("IsStartTaskOnNext");
				if (obj != null)
					int.TryParse(obj.ToString(), out retValue);
				return retValue;
			}
		}

		/// <summary>
		/// Thread-pool timer for the signature poll. signatureHandled is 0 until one callback
		/// claims the signature, then 1.
		/// </summary>
		private System.Threading.Timer getSignatureStatusTimer;
		private int signatureHandled;

		private void StartGetSignatureStatusTimerOrStartPrescription()
		{
			PelveNo.Instance.WriteLog(string.Format("审方 后台配置 IsGetDoctorSignatureStatus=={0} ", SystemParasContainer.Instance["IsGetDoctorSignatureStatus"]));
			// When the IsGetDoctorSignatureStatus parameter is 1, it polls at once and then every
			// 6000 ms, showing the waiting prompt. Any other value goes straight to
			// StartPrescription.
			if (SystemParasContainer.Instance["IsGetDoctorSignatureStatus"] == 1)
			{
				Interlocked.Exchange(ref signatureHandled, 0);
				getSignatureStatusTimer = new System.Threading.Timer(getSignatureStatusTimer_Elapsed, null, 0, 6000);
				prescription.DisplayWaitDoctorConfirmPrompt();
			}
			else
				StartPrescription();
		}

		private void getSignatureStatusTimer_Elapsed(object sender)
		{
			// Callbacks run on thread-pool threads and can overlap if a query takes over 6
			// seconds. Only the callback whose exchange returns the old value 0 proceeds; later
			// ones see 1 and do nothing.
			if (IsSignature() && Interlocked.Exchange(ref signatureHandled, 1) == 0)
			{
				getSignatureStatusTimer?.Dispose();
				// Called from the timer thread. StartPrescription and StartAudit marshal their own
				// UI work through the dispatcher.
				prescription.HideWaitDoctorConfirmPrompt();
				StartPrescription();
			}
		}

		private bool IsSignature()
		{
			// Queries by the current task's long id. Only a status of 1 counts as signed.
			// Exceptions are logged and treated as unsigned, so polling continues.
			GetSignatureStatusParam req = new GetSignatureStatusParam();
			req.businessId = PrescriptionData.Instance.TaskLongId;
			LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<int> rsp = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<int>();
			try
			{
				var status = getSignatureStatus(req, ref rsp);
				if (status == 1)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog($"获取药师签名失败", ex);
			}
			return false;
		}

		public int getSignatureStatus(GetSignatureStatusParam req, ref LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<int> rsp)
		{
			// Resolves the trade client and calls getSignatureStatus on APPMWebService. resultCode
			// only decides whether the request and response are logged; the method returns
			// rsp.result.
			var tradeClient = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance() as LORVETRO.Trade.Interface.ITradeInterface;
			tradeClient.ExcTrade<GetSignatureStatusParam, LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<int>>("APPMWebService", "getSignatureStatus", req, ref rsp);
			if (rsp.resultCode != 0 || rsp.result == 1)
			{
				PelveNo.Instance.WriteLog($"获取药师签名状态 req: {JsonConvert.SerializeObject(req)}");
				PelveNo.Instance.WriteLog($"获取药师签名状态 rsp: {JsonConvert.SerializeObject(rsp)}");
			}
			return rsp.result;
		}

		private void StartPrescription()
		{
			// Switching ConsultType to AuditConsult is what makes ConsultSdkCallback start acting
			// on events. If no task started, the flow navigates instead, as in EndButton_Click.
			if (IsStartTask)
			{
				DradaRio.Business.ConsultBusinessDmn.Instance.ConsultType = ValmeViaType.AuditConsult;
				HideDuration();
				IsTimeOverStart = true;
				StartAudit();
			}
			else
			{
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					//跳转到下个步骤
					if (IsStartTaskOnNext == 1)
						OnNextRequest();
					else
						OnReturnRequest();
				}), DispatcherPriority.Normal);
			}
		}
		private void StartAudit()
		{
			// Invoke is synchronous, so the calling thread waits until the audit has started. The
			// ad starts only if none is playing and the user has not closed it, and OpenADVideo
			// still refuses while the grid is visible.
			this.Dispatcher.Invoke(new Action(() =>
			{
				// 处于药学咨询的过程中，同时播放广告
				if (IsADPlay == false && IsManualCloseAd == false)
				{
					PelveNo.Instance.WriteLog("ConsultPage.cs 审方过程中播放广告 OpenVideo");
					OpenADVideo();
				}

				prescription.StartAudit();
			}), DispatcherPriority.Normal);
		}

		#endregion

		#region 医生视频咨询关闭后转接其他医生界面
		DoctorOfflineTransferWindow doctorOfflineTransfer;

		/// <summary>
		/// 医生视频咨询关闭，显示医生离线转接
		/// </summary>
		public void OffLineChangeDoctorHander()
		{
			// Each call creates a new window and keeps only the latest reference. ClearResource
			// collapses the window rather than closing it.
			doctorOfflineTransfer = new DoctorOfflineTransferWindow();
			doctorOfflineTransfer.Show();
		}

		public void CloseDoctorOfflineTransferWnd()
		{
			if (doctorOfflineTransfer != null)
			{
				doctorOfflineTransfer.Close();
				doctorOfflineTransfer = null;
			}
		}
		#endregion

		#region 云药管家-----自动视频引擎开始

		#region 开始or停止自动视频
		/// <summary>
		/// 开始自动视频（也就是 医生端视频  和 药店端视频）
		/// </summary>
		public void StartAutoVideo()
		{
			// Runs on a worker task. Three DoctorDoNext commands are sent one second apart before
			// the UI setup is queued. If anything throws before the flags are set, IsStartTask and
			// kInTask stay false, but the grid is still shown.
			Task.Factory.StartNew(new Action(() =>
			{
				//指令设置等待医生应答
				ConsultBussinessControl.Instance.DoctorDoNext(1, 1);
				//这个一定要等待一下，不然会环返回指令
				Thread.Sleep(1000);
				//指令设置打开浏览器并播放自动视频
				ConsultBussinessControl.Instance.DoctorDoNext(1, 2);
				Thread.Sleep(1000);
				//指令设置打开视频区域
				ConsultBussinessControl.Instance.DoctorDoNext(1, 99);
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					try
					{
						StartTiming();
						//隐藏视频区域
						windowsFormsHost1.Visibility = Visibility.Hidden;
						//设置自动视频资源
						autoRemoteMedia.Visibility = Visibility.Visible;
						autoRemoteMedia.Source = new Uri(CVideoDoctorData.filePath);
						autoRemoteMedia.Volume = 1;
						//播放自动视频
						autoRemoteMedia.Play();
						IsStartTask = true;
						kInTask = true;
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex);
					}

					ConsultGrid.Visibility = Visibility.Visible;
				}));

				//本地摄像头必须在UI上才能打开
				OpenLocalVideo();

				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					//设置处方数据
					CopyDataToPrescription();
				}));
			}));
		}
		/// <summary>
		/// 药师端 远程审方(视频咨询)界面。
		/// 尽可能不要修改此函数。因为一旦修改将可能导致考试未通过。
		/// </summary>
		public void OpenLocalVideo()
		{
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				// A negative return from the SDK is reported to the user; the consult continues
				// without local audio and video.
				int ret = ConsultSdk.CustomStartVideoIntercom(local.Handle, remote.Handle, 640, 480, 15, 131072, 0, 0, 16000, 1, 32768, -1, true, true);
				if (ret < 0)
				{
					Console.WriteLine("打开本地摄像头失败" + (int)ret);
					PromptWindow4.Instance.SetPromptText("本地音视频打开失败", true, "确定", null);
				}
			}));
		}
		/// <summary>
		/// 停止自动视频
		/// </summary>
		public void StopAutoVideo()
		{
			// Invoke makes the caller wait until playback and the intercom have stopped. On the UI
			// thread it runs directly.
			this.Dispatcher.Invoke(new Action(() =>
			{
				ConsultGrid.Visibility = Visibility.Hidden;
				try
				{
					autoRemoteMedia.Stop();
					autoRemoteMedia.Close();
					///结束视频连接
					ConsultSdk.CustomStopVideoIntercom();
				}
				catch (Exception ex)
				{
					Console.WriteLine("自动视频咨询，关闭视频异常：{0}", ex);
				}
			}));
		}
		#endregion

		/// <summary>
		/// 从单例中拷贝数据到处方中
		/// </summary>
		private void CopyDataToPrescription()
		{
			// Writes onto the shared PrescriptionData singleton. Without quick prescription data
			// it returns early, but finally still assigns the singleton to the data context. The
			// drug list is replaced only when the source list is non-empty; otherwise earlier
			// drugs stay, and null items are skipped.
			PrescriptionData prescriptionDataDmn = PrescriptionData.Instance;
			try
			{
				var qpData = QuickPrescriptionBusinessDmn.Instance.QuickPrescriptionData;
				if (qpData == null) return;
				prescriptionDataDmn.Age = qpData.custAge;
				prescriptionDataDmn.AllergyHistory = qpData.allergyTxt;
				prescriptionDataDmn.Diagnose = qpData.syptmFlag;
				prescriptionDataDmn.DoctorName = DoctorInfo?.fullName;
				prescriptionDataDmn.Diagnose = qpData.syptmFlag;
				prescriptionDataDmn.DrugType = qpData.IsChineseMedicinePrescription ? 1 : 0;
				prescriptionDataDmn.PatientName = qpData.custName;
				prescriptionDataDmn.Phone = qpData.phone;
				prescriptionDataDmn.Remark = qpData.remark;
				prescriptionDataDmn.Sex = qpData.Sex;
				//开方时间要实时更新
				prescriptionDataDmn.Time = DateTime.Now;
				prescriptionDataDmn.Weight = qpData.weight;
				if (qpData.drugList != null && qpData.drugList.Count > 0)
				{
					if (prescriptionDataDmn.Drugs == null)
						prescriptionDataDmn.Drugs = new ObservableCollection<DradaRio.Prescription.Drug>();
					else
						prescriptionDataDmn.Drugs.Clear();
					foreach (var pcDrug in qpData.drugList)
					{
						var drug = ConvertPcDrugToDrug(pcDrug);
						if (drug != null)
							prescriptionDataDmn.Drugs.Add(drug);
					}
				}
			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog("自动视频，处方数据转换异常：", ex);
			}
			finally
			{
				data.PrescriptionData = prescriptionDataDmn;
			}
		}

		private DradaRio.Prescription.Drug ConvertPcDrugToDrug(SyreTia.DataDefine.Entity.Drug.PcDrug pcDrug)
		{
			// Field-by-field mapping; IsOtc is true only when otc equals 1.
			if (pcDrug == null) return null;
			DradaRio.Prescription.Drug drug = new DradaRio.Prescription.Drug();
			drug.ApprNumber = pcDrug.BatchNumbe;
			drug.DrugName = pcDrug.DrugName;
			drug.DrugNum = pcDrug.Count;
			drug.DrugUnit = pcDrug.DrugUnit;
			drug.Spec = pcDrug.spec;
			drug.Dosage = pcDrug.dosage;
			drug.IsOtc = pcDrug.otc == 1;
			return drug;
		}

		private void AutoRemoteMedia_MediaEnded(object sender, RoutedEventArgs e)
		{
			// Takes the same end path as the End button with a task in progress.
			EndConsultThread();
		}

		private void AutoRemoteMedia_MediaFailed(object sender, ExceptionRoutedEventArgs e)
		{
			Console.WriteLine(e.ErrorException.Message);
		}

		#endregion

		/// <summary>
		/// 展示视频区域
		/// </summary>
		private void ShowVideoArea(object obj)
		{
			// Switches from the recorded video to the live-video host, stops any video ad and
			// restarts the timer from zero.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				StopADVideo();
				ConsultGrid.Visibility = Visibility.Visible;
				autoRemoteMedia.Stop();
				autoRemoteMedia.Visibility = Visibility.Hidden;
				windowsFormsHost1.Visibility = Visibility.Visible;
				StartTiming();
			}));
		}

		#region 视频咨询界面事件处理入口
		/// <summary>
		/// app触发视频sdk回调时，相应的处理（主要处理任务状态相关的状态,如结束任务、多次咨询switchdoctor等）
		/// </summary>
		/// <param name="callbackData"></param>
		public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
		{
			// Ignores every event unless the consult type is AuditConsult, which StartPrescription
			// sets. Among the events listed, only EndTaskEvent does any work, stopping the timer.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				PelveNo.Instance.WriteLog(String.Format("ConsultPageWithoutVideoChat.xaml.cs ConsultType=${0} ，event=${1} ", ConsultBusinessDmn.Instance.ConsultType, callbackData?.PEvent));
				//咨询模式
				if (ConsultBusinessDmn.Instance.ConsultType != ValmeViaType.AuditConsult)
				{
					return;
				}

				//他院开方，需要添加处方信息
				if (callbackData.PEvent == PharmacistEvent.ElPrescriptionDisplayEvent)
				{
					return;
				}

				// 更换医生
				if (callbackData.PEvent == PharmacistEvent.ChangeDoctorEvent)
				{
					return;
				}

				// 手动转人工
				if (callbackData.PEvent == PharmacistEvent.RefuseCurrConsultEvent)
				{
					return;
				}

				// 药师端转人工处理
				if (callbackData.PEvent == PharmacistEvent.RefuseCurrConsultTransferEvent)
				{
					return;
				}

				//拒绝远程轮询分诊结论通知，通知医生(医生已经被电话取消处方)
				if (callbackData.PEvent == PharmacistEvent.RegressionDoctorCallCancelEvent)
				{
					return;
				}

				//due to 请求步骤九查看不适合审方结论
				if (callbackData.PEvent == PharmacistEvent.DoctorChildComEvent)
				{
					return;
				}
				//医生开方 通知 药师
				if (callbackData.PEvent == PharmacistEvent.NotifyRevisitDrugInfoEvent)
				{
					return;
				}
				//同步商品列表改动
				if (callbackData.PEvent == PharmacistEvent.ModifyPrescriptionEvent)
				{
					return;
				}
				//结束任务
				if (callbackData.PEvent == PharmacistEvent.EndTaskEvent)
				{
					StopTiming();
				}
				else if (callbackData.PEvent == PharmacistEvent.PharmacistUpdateDrugCountEvent)
				{	//药师修改药品数量
					return;
				}
				else if (callbackData.PEvent == PharmacistEvent.ChangeDoctorWithReason)
				{
				}

			}));
		}
		#endregion
	}
}
