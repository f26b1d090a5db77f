/*
 * Runs a remote prescription review with a pharmacist inside a WPF window. RetrialStart resets the
 * per-session flags, opens the prescription page in the web view and logs in to the dispatcher on
 * a background thread. RegistrationEvent then subscribes to SDK callbacks, which are moved onto
 * the UI thread and turned into status text, a retrial button and a final verdict. Every finishing
 * path calls StartTimer, which reveals the close button and a delayed bind/QR panel;
 * StartCountdown then allows a 60-second auto-return home. ActuralClear ends the SDK task, logs
 * out and unsubscribes; the flag `closed` makes sure this happens once per session.
 */
using System;
using System.Collections.Generic;
using System.Net.Cache;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using LORVETRO.APP.IocFactory;
using BriviNex.Manager;
using BriviNex.VisualCall;
using SyreTia.Log;
using LORVETRO.Device.VideoSdk;
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Drug;
using DradaRio.Prescription;
using DradaRio.Service;
using DradaRio.Store;
using DradaRio.User;
using LORVETRO.Trade;
using LORVETRO.Trade.Imp;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.ThirdPartyPrescription.Entries;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.Common;

namespace JalriNix
{
	public partial class ThirdPrescriptionCheckingWindow : Window
	{
		/// <summary>
		/// One-second ticker for the auto-close countdown; it runs only between StartCountdown and
		/// StopCountdown.
		/// </summary>
		private DispatcherTimer dTimer = new DispatcherTimer();

		/// <summary>
		/// One-shot timer: five seconds after SetWaitTimer it shows the close button, and its tick
		/// stops it.
		/// </summary>
		private DispatcherTimer dTimerShowCloseBtn = new DispatcherTimer();

		/// <summary>
		/// One-shot timer: five seconds after StartTimer it reveals the bind/QR panels, and its
		/// tick stops it.
		/// </summary>
		private DispatcherTimer displayTimer = new DispatcherTimer();

		private LocalCheckRecipeWindow lcrw;

		private DispenserWindow dw;

		/// <summary>
		/// Created once and reused for every bind click, so its callback is detached before being
		/// attached again.
		/// </summary>
		private InputWindow inputWindow = new InputWindow(InputWindowType.Phone);

		/// <summary>
		/// Last pharmacist event recorded by setPrecriptionTextEx. Close and retrial ask for
		/// confirmation while it is match, queue or task-received.
		/// </summary>
		private PharmacistEvent state = PharmacistEvent.CE_TRANSFER_END;

		/// <summary>
		/// True when no SDK session is open. ResetInfo clears it and ActuralClear sets it, so
		/// repeated clears end the task and log out only once.
		/// </summary>
		private bool closed = true;

		private string localPharmAccount = string.Empty;

		private string pcUrl = "";

		/// <summary>
		/// Shared by Close and Retrial to ignore clicks that come within 3 seconds of the last
		/// accepted one.
		/// </summary>
		private DateTime lastClickBtnTm;

		/// <summary>
		/// Set to false once a verdict is shown, so later end events cannot overwrite the verdict
		/// text.
		/// </summary>
		private bool canModifyText = true;

		private bool isRetrial = false;

		/// <summary>
		/// Set when the transfer-end event arrives. End events use it to decide whether to offer a
		/// retrial, and they reset it.
		/// </summary>
		private bool InRecipeCheck = false;

		private int countdown;

		/// <summary>
		/// Set when a verdict event is parsed. It suppresses the generic end-of-session texts and
		/// keeps the retrial button hidden.
		/// </summary>
		private bool isPrescriptionChecked = false;

		public long BusiId;

		public string code;

		/// <summary>
		/// Set by StartTimer. StartCountdown does nothing until it is true.
		/// </summary>
		private bool isFinished;

		/// <summary>
		/// Pharmacist accounts joined with '|', passed to the dispatcher login.
		/// </summary>
		private string accounts;

		public bool isAutoBindSuccess;

		/// <summary>
		/// Item from the last RetrialStart; RetrialClick reuses its presType and url.
		/// </summary>
		private RecommendDrugItem data;
		public ThirdPrescriptionCheckingWindow()
		{
			InitializeComponent();
			dTimer.Tick += this.dTimer_Tick;
			dTimer.Interval = new TimeSpan(0, 0, 1);
			dTimerShowCloseBtn.Tick += this.dTimerShowCloseBtn_Tick;
			dTimerShowCloseBtn.Interval = new TimeSpan(0, 0, 5);
			displayTimer.Tick += this.displayTimer_Tick;
			displayTimer.Interval = TimeSpan.FromSeconds(5.0);
			base.Owner = Application.Current.MainWindow;
			// Both title blocks receive the same configured QrcodeTitle value.
			this.bindTitle.Text = (this.qrcodeTitle.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.QrcodeTitle));
			// If the QR image cannot load, the window falls back to a bundled relative image and
			// tips text. In that text '|' is turned into a carriage return to split lines.
			this.qrcode_fenrelio.ImageFailed += delegate(object s, ExceptionRoutedEventArgs ev)
			{
				Image image = s as Image;
				image.Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.ListPageQr), UriKind.Relative));
				this.title_fenrelio.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.EvaluatePageDownTips).Replace('|', '\r');
			};
			// Any mouse or key input nudges the shared MouseMoveHandler point by one pixel.
			base.MouseDown += delegate
			{
				global::SyreTia.Utility.MouseMoveHandler.MousePoint.X += 1;
			};
			base.KeyDown += delegate
			{
				global::SyreTia.Utility.MouseMoveHandler.MousePoint.X += 1;
			};
		}

		private void dTimerShowCloseBtn_Tick(object sender, EventArgs e)
		{
			CloseBtn.Visibility = Visibility.Visible;
			dTimerShowCloseBtn.Stop();
		}

		private void WebContain_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			e.Handled = true;
			WebTips.Text = e.Exception.Message;
		}

		/// <summary>
		/// Runs once, five seconds after StartTimer. Validated users (kUserValidate == 1) see the
		/// QR panel, using the server QR when one exists and the bundled image otherwise. Other
		/// users see the bind-success panel only if isAutoBindSuccess is set.
		/// </summary>
		private void displayTimer_Tick(object sender, EventArgs e)
		{
			bindRecipeGrid.Visibility = Visibility.Visible;
			if (UserInfoDmn.kUserValidate == 1)
			{
				fenrelio.Visibility = Visibility.Visible;
				if (!string.IsNullOrEmpty(QrCodeDmn.Instance.KQrCode))
				{
					qrcode_fenrelio.Source = new BitmapImage(new Uri(QrCodeDmn.Instance.KQrCode, UriKind.RelativeOrAbsolute));
					title_fenrelio.Text = MainWindow.kQrTitle.Replace('|', '\r');
				}
				else
				{
					qrcode_fenrelio.Source = new BitmapImage(new Uri(AppDmn.Instance.GetPicUrl(LogoPicKey.ListPageQr), UriKind.Relative));
					title_fenrelio.Text = AppDmn.Instance.GetPicUrl(LogoPicKey.EvaluatePageDownTips).Replace('|', '\r');
				}
			}
			else if (isAutoBindSuccess)
			{
				bindSuccess.Visibility = Visibility.Visible;
			}
			displayTimer.Stop();
		}

		/// <summary>
		/// Shows the value before decrementing, so a start of 60 displays 60 down to 0. The tick
		/// that shows 0 drops countdown to -1, stops the timer and queues a HomeState item, about
		/// 61 seconds in total.
		/// </summary>
		private void dTimer_Tick(object sender, EventArgs e)
		{
			Tips.Text = $"{countdown}秒后自动关闭窗口";
			countdown--;
			if (countdown < 0)
			{
				PelveNo.Instance.WriteLog("ThirdPrescriptionCheckingWindow 超时关闭窗口");
				StopCountdown();
				MainWindow.kWorker.Put(new QueueData(QueueDataType.HomeState));
			}
		}

		private void CloseClick(object sender, RoutedEventArgs e)
		{
			// Unlike RetrialClick, a rejected click here does not move the 3-second window
			// forward.
			if ((DateTime.Now - lastClickBtnTm).TotalSeconds < 3)
			{
				return;
			}
			lastClickBtnTm = DateTime.Now;
			// While a pharmacist is matched, queued or working, closing needs explicit
			// confirmation; cancelling leaves the session untouched.
			switch (state)
			{
			case PharmacistEvent.CE_MATCH_SUCCEED:
			case PharmacistEvent.CE_QUEUE_ORDER:
			case PharmacistEvent.CE_DRUGGIST_RECV_TASK:
			{
				PromptWindow promptWindow = new PromptWindow();
				promptWindow.IsOKPrompt("正在进行审方业务，是否退出？");
				promptWindow.ShowDialog();
				if (!promptWindow.isEnter)
				{
					return;
				}
				break;
			}
			}
			PromptWindow2.Instance.Hide();
			Hide();
			ActuralClear();
		}

		/// <summary>
		/// Ends the SDK task, logs out, stops the timers, unsubscribes and stops video, then hides
		/// the window. It runs on the UI thread; use Clear from other threads.
		/// </summary>
		private void ActuralClear()
		{
			if (!closed)
			{
				PelveNo.Instance.WriteLog("ThirdPrescriptionCheckingWindow ActuralClear ConsultSdk.CustomEndTask ActuralClear ConsultSdk.CustomEndTask ActuralClear ConsultSdk.CustomEndTask ActuralClear ConsultSdk.CustomEndTask ActuralClear ConsultSdk.CustomEndTask");
				ConsultSdk.CustomEndTask();
				ConsultSdk.CustomLogout();
				closed = true;
				StopCountdown();
				if (dTimerShowCloseBtn.IsEnabled)
				{
					dTimerShowCloseBtn.Stop();
				}
				UnregisterEvent();
				base.Visibility = Visibility.Hidden;
			}
		}

		private void RetrialClick(object sender, RoutedEventArgs e)
		{
			// Every rejected click restarts the 3-second window, so a burst of rapid clicks keeps
			// being ignored until clicks pause.
			if ((DateTime.Now - lastClickBtnTm).TotalSeconds < 3)
			{
				lastClickBtnTm = DateTime.Now;
				return;
			}
			lastClickBtnTm = DateTime.Now;
			switch (state)
			{
			case PharmacistEvent.CE_MATCH_SUCCEED:
			case PharmacistEvent.CE_QUEUE_ORDER:
			case PharmacistEvent.CE_DRUGGIST_RECV_TASK:
			{
				PromptWindow promptWindow = new PromptWindow();
				promptWindow.IsOKPrompt("正在进行审方业务，是否重审？");
				promptWindow.ShowDialog();
				if (!promptWindow.isEnter)
				{
					return;
				}
				break;
			}
			}
			// The current SDK session is ended before the server status is checked, so it stays
			// ended even when the status query fails.
			ConsultSdk.CustomEndTask();
			ConsultSdk.CustomLogout();
			StopCountdown();
			GetAuitStatusData prescription = null;
			// Only a zero return with a non-null record counts as success. Negative codes come
			// from GetPrescriptionStatus, other values are the server resultCode.
			int prescriptionStatus = GetPrescriptionStatus(BusiId.ToString(), ref prescription);
			if (prescriptionStatus != 0 || prescription == null)
			{
				PelveNo.Instance.WriteLog($"获取处方单失败, errorCode:{prescriptionStatus}");
				PromptWindow2.Instance.SetPromptText("获取处方状态失败!", true, "确定");
				return;
			}
			// A non-"0" status shows this prompt and also falls through to the branches below,
			// which display the stored verdict.
			if (prescription.status != "0")
			{
				PromptWindow2.Instance.SetPromptText("已有审核结果,不能再次审核!", true, "确定");
			}
			if (prescription.status == "0")
			{
				// Status "0" means not yet audited, so the session is restarted with freshly
				// fetched pharmacists. A negative GetDoctors result aborts the restart.
				if (GetDoctors(data.presType, out accounts) >= 0)
				{
					RetrialStart(data, accounts);
					RegistrationEvent();
				}
				else
				{
					PromptWindow2.Instance.SetPromptText("获取药师失败！", true, "确定");
				}
			}
			else if (prescription.status == "1")
			{
				PrescriptCheck(result: true, "", state);
				ReTrialBtn.Visibility = Visibility.Hidden;
			}
			else if (prescription.status == "2")
			{
				if (!string.IsNullOrEmpty(prescription?.result))
				{
					PrescriptCheck(result: false, "审方不通过:" + prescription?.result, state);
				}
				else
				{
					PrescriptCheck(result: false, "审方不通过", state);
				}
				ReTrialBtn.Visibility = Visibility.Hidden;
			}
			else
			{
				// Colour -1 falls into the red branch of setPrecriptionTextEx.
				setPrecriptionTextEx("获取处方信息失败", state, -1);
				PelveNo.Instance.WriteLog(string.Format("获取处方信息失败, rsp.status:{0}", prescription.status));
			}
		}

		private void BindButton_Click(object sender, RoutedEventArgs e)
		{
			inputWindow.CloseCallback -= InputWindow_CloseCallback;
			inputWindow.CloseCallback += InputWindow_CloseCallback;
			inputWindow.ShowDialog();
		}

		/// <summary>
		/// rtv 0 means the phone was bound. The number is masked from the fourth character, e.g.
		/// "13812345678" becomes "138****5678"; this needs at least seven characters.
		/// </summary>
		private void InputWindow_CloseCallback(int rtv, string phone)
		{
			if (rtv == 0)
			{
				bindSuccess.Visibility = Visibility.Visible;
				this.phone.Text = phone.Remove(3, 4).Insert(3, "****");
			}
		}

		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// OldValue true means the window is becoming hidden: child windows, the business data
			// and the input dialog are cleaned up, and listeners are told through the Messenger
			// token.
			if ((bool)e.OldValue)
			{
				Tips.Text = string.Empty;
				CloseBtn.Visibility = Visibility.Hidden;
				dw?.Close();
				if (inputWindow.IsActive || inputWindow.IsVisible)
				{
					inputWindow.Hide();
				}
				lcrw?.Close();
				ThirdPartyPrescriptionBusinessDmn.Instance.Clear();
				Messenger.Default.Send((object)null, "ThirdPrescriptionCheckingWindowClose");
				return;
			}
			// On becoming visible the QR is rebuilt. The trade-service URL is tried first, then
			// the "WCOAServer" setting; the chosen base must be non-empty because its last
			// character is indexed.
			ITradeServerConfig iTradeServerConfig = TradeIocFactory.GetTradeServiceInstance(false) as ITradeServerConfig;
			string text = iTradeServerConfig.GetTradeServiceUrl("WeChatOfficialService");
			if (string.IsNullOrEmpty(text))
			{
				text = AppConfigSetting.GetValue("WCOAServer");
			}
			// A trailing slash is ensured, e.g. base "svc" becomes "svc/" before "app.jsp" is
			// appended.
			if (text[text.Length - 1] != '/')
			{
				text += "/";
			}
			string text2 = $"{text}app.jsp?fendavel.chufang={PrescriptionData.Instance.TaskLongId}&storeId={AppConfigSetting.GetValue("storeID")}";
			QrCode.Source = QrcodeHelper.CreateQrCode(text2, 120, 120);
		}

		/// <summary>
		/// Runs on the background thread started by RetrialStart, so every UI change goes through
		/// Dispatcher.BeginInvoke. It reads the `accounts` field, which RetrialStart sets before
		/// starting the thread.
		/// </summary>
		private void LoginDispacherServer()
		{
			string value = AppConfigSetting.GetValue("NewDispatcherServerIP");
			// The port setting must hold an integer, or int.Parse throws on this background
			// thread.
			int classify = int.Parse(AppConfigSetting.GetValue("NewDispatcherServerPort"));
			string value2 = AppConfigSetting.GetValue("storeName");
			int isService = 7;
			int isLaunchMedication = 0;
			string extField = string.Empty;
			long loadSource = 0L;
			StoreInfoDmn.Instance.RegionId = new List<string>();
			StoreInfoDmn.Instance.RegionId.Add(MainWindow.KRegionId);
			extField = BusinessDealMng.Instance.GetJsonStr(EntryType.GetAuitStatus);
			// A return of -1 is treated as login failure. The session is then finished with an
			// error text, which lets the close button and countdown come into play.
			if (ConsultSdk.CustomLogin(value, classify, value2, RequestCachData.Instance.MacId, AppConfigSetting.GetValue("storeID"), isService, accounts, 0, isLaunchMedication, (int)loadSource, extField, APPMWebService.flavor, ZenlaviaConsultSdk.callback) == -1)
			{
				App.OSSLog.Info("登录调度失败");
				PelveNo.Instance.WriteLog("ThirdPrescriptionCheckingWindow LoginDispacherServer 登录调度失败");
				base.Dispatcher.BeginInvoke((Action)delegate
				{
					StartTimer();
					setPrecriptionTextEx("登录后台服务失败", PharmacistEvent.CE_TRANSFER_END);
				}, DispatcherPriority.Normal);
			}
			// Queued at the same priority after the failure delegate, so it runs last and always
			// leaves the countdown stopped and Tips empty.
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				StopCountdown();
				Tips.Text = "";
			}, DispatcherPriority.Normal);
		}

		public void SetWaitTimer()
		{
			if (!dTimerShowCloseBtn.IsEnabled)
			{
				dTimerShowCloseBtn.Start();
			}
		}

		public void CloseWaitTimer()
		{
			if (dTimerShowCloseBtn.IsEnabled)
			{
				dTimerShowCloseBtn.Stop();
			}
		}

		/// <summary>
		/// Marks the session finished and shows the close button. It does nothing while the
		/// countdown runs, and it starts the bind/QR display timer only for non-retrial sessions.
		/// </summary>
		public void StartTimer()
		{
			if (!dTimer.IsEnabled)
			{
				if (!isRetrial)
				{
					displayTimer.Start();
				}
				if (dTimerShowCloseBtn.IsEnabled)
				{
					dTimerShowCloseBtn.Stop();
				}
				CloseBtn.Visibility = Visibility.Visible;
				isFinished = true;
			}
		}

		/// <summary>
		/// Effective only after StartTimer has set isFinished; repeated calls do not restart a
		/// running countdown.
		/// </summary>
		public void StartCountdown()
		{
			if (isFinished && !dTimer.IsEnabled)
			{
				countdown = 60;
				dTimer.Start();
			}
		}

		public void StopCountdown()
		{
			try
			{
				dTimer.Stop();
				Tips.Text = string.Empty;
			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog("ThirdPrescriptionCheckingWindow StopCountdown()", ex);
			}
		}

		/// <summary>
		/// Marshals ActuralClear onto the UI thread, so it can be called from any thread.
		/// </summary>
		public void Clear()
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				ActuralClear();
			}, DispatcherPriority.Normal);
		}

		public void InitPrescriptionUrl(string url)
		{
			pcUrl = url;
			PelveNo.Instance.WriteLog("ThirdPrescriptionCheckingWindow url=" + url);
			// The url must be absolute and non-null or the Uri constructor throws. Navigation
			// errors are reported through WebContain_NavigationFailed.
			Uri webAddressFromString = new Uri(url);
			WebContain.Navigate(webAddressFromString);
		}

		public void setPrecriptionTextEx(string text, PharmacistEvent state, int color = 0)
		{
			// The state is recorded even when the text is frozen, so the close and retrial prompts
			// still see the latest event.
			this.state = state;
			if (canModifyText)
			{
				PrescriptionText.Text = text;
			}
			else
			{
				return;
			}
			// 0 is the neutral grey status colour, 1 is green for a pass, and any other value is
			// red.
			if (color == 0)
			{
				PrescriptionText.Foreground = new SolidColorBrush(Color.FromArgb(byte.MaxValue, 74, 85, 85));
			}
			else if (color == 1)
			{
				PrescriptionText.Foreground = new SolidColorBrush(Color.FromArgb(byte.MaxValue, 83, 211, 126));
			}
			else
			{
				PrescriptionText.Foreground = new SolidColorBrush(Color.FromArgb(byte.MaxValue, byte.MaxValue, 93, 93));
			}
		}

		public void setModifyText(bool flag)
		{
			canModifyText = flag;
			// Also hides the retrial button whatever the flag is.
			ReTrialBtn.Visibility = Visibility.Hidden;
		}

		public void setDetail(DrugInfo info)
		{
			try
			{
				// A bad or missing image URL is logged, and name and level are still filled in.
				DruggistImage.Source = new BitmapImage(new Uri(info.Image), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
			}
			catch (Exception ex)
			{
				App.OSSLog.Error("头像地址错误", ex);
			}
			DruggistName.Text = info.Name;
			DruggistDescribe.Text = info.DrugLevel;
		}

		public void RetrialStart(RecommendDrugItem item, string accounts)
		{
			data = item;
			// ResetInfo clears isRetrial, so the flag is set again after it.
			ResetInfo();
			this.accounts = accounts;
			pcUrl = item?.url;
			PrescriptionText.Text = "";
			InitPrescriptionUrl(item?.url);
			isRetrial = true;
			// The dispatcher login runs on a background thread so the window stays responsive.
			Thread thread = new Thread(LoginDispacherServer);
			thread.IsBackground = true;
			thread.Start();
		}

		public void SendPCUrl()
		{
			PelveNo.Instance.WriteLog("ThirdPrescriptionCheckingWindow SendPCUrl ConsultSdk.CustomSendFileParam");
			// Sends the prescription page URL to the pharmacist; it is called when the pharmacist
			// accepts the task. The result code is only logged.
			int num = ConsultSdk.CustomSendFileParam(pcUrl);
			PelveNo.Instance.WriteLog($"ThirdPrescriptionCheckingWindow SendPCUrl ConsultSdk.CustomSendFileParam result={num}");
			App.OSSLog.Debug($"SendPrescriptionUrl error , {num}");
		}

		/// <summary>
		/// Restores all per-session flags and visible fields, so a new review starts from a known
		/// state.
		/// </summary>
		public void ResetInfo()
		{
			isPrescriptionChecked = false;
			isFinished = isRetrial = closed = false;
			phone.Text = (WebTips.Text = string.Empty);
			bindRecipeGrid.Visibility = Visibility.Hidden;
			bindSuccess.Visibility = Visibility.Hidden;
			fenrelio.Visibility = Visibility.Hidden;
			canModifyText = true;
			CloseBtn.Visibility = Visibility.Visible;
			state = PharmacistEvent.CE_TRANSFER_END;
			Tips.Text = "";
			DruggistImage.Source = null;
			DruggistName.Text = "";
			DruggistDescribe.Text = "";
		}

		public void RegistrationEvent()
		{
			// Removing before adding keeps a single subscription if this is called more than once.
			ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
			ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
			StartVideo();
			ReTrialBtn.Visibility = Visibility.Hidden;
		}

		public void UnregisterEvent()
		{
			if (InRecipeCheck)
			{
				InRecipeCheck = false;
			}
			ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
			StopVideo();
		}

		/// <summary>
		/// SDK callbacks are queued onto the UI thread before any control or flag is touched.
		/// </summary>
		public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
		{
			base.Dispatcher.BeginInvoke((Action)delegate
			{
				if (callbackData.PEvent == PharmacistEvent.CE_TRANSFER_END)
				{
					InRecipeCheck = true;
				}
				else if (callbackData.PEvent == PharmacistEvent.CE_PHARMACIST_ONLINE_BUT_BUSY)
				{
					InRecipeCheck = false;
					ReTrialBtn.Visibility = Visibility.Visible;
					setPrecriptionTextEx("执业药师不在线", callbackData.PEvent);
					StartTimer();
				}
				else if (callbackData.PEvent == PharmacistEvent.CE_QUEUE_ORDER)
				{
					// int_val is the queue position, e.g. 3 gives "当前排在第3位".
					setPrecriptionTextEx($"当前排在第{callbackData.int_val}位", callbackData.PEvent);
				}
				else if (callbackData.PEvent == PharmacistEvent.CE_MATCH_SUCCEED)
				{
					// On a match, the pharmacist details go to ThirdDrugPicWindow.tkPCWin, not to
					// this window, and nothing happens if it is null. The local cache is tried
					// first, then a single-account web lookup.
					string account = callbackData.string_val;
					PelveNo.Instance.WriteLog("审方步骤，收到调度服务信息，类型：PharmacistEvent.CE_MATCH_SUCCEED，药师账号:" + account);
					if (ThirdDrugPicWindow.tkPCWin != null)
					{
						DoctorInfo drugDetail;
						DoctorDmn.Instance.GetDrugDetail(account, out drugDetail);
						if (drugDetail != null)
						{
							ThirdDrugPicWindow.tkPCWin.setDetail(new DrugInfo
							{
								Account = drugDetail.account,
								Name = drugDetail.fullName,
								Image = drugDetail.avatar,
								DrugLevel = drugDetail.title,
								Abstract = drugDetail.profile,
								Specialty = drugDetail.profession,
								CNName = drugDetail.cnName
							});
						}
						else
						{
							List<DoctorInfo> doctorDetails = null;
							List<string> list = new List<string>();
							list.Add(account);
							DradaRio.Service.APPMWebService.Instance.GetDoctorsDetails(list, ref doctorDetails);
							if (doctorDetails != null && doctorDetails.Count > 0)
							{
								DoctorInfo doctorInfo = doctorDetails[0];
								ThirdDrugPicWindow.tkPCWin.setDetail(new DrugInfo
								{
									Account = doctorInfo.account,
									Name = doctorInfo.fullName,
									Image = doctorInfo.avatar,
									DrugLevel = doctorInfo.title,
									Abstract = doctorInfo.profile,
									Specialty = doctorInfo.profession,
									CNName = doctorInfo.cnName
								});
							}
						}
						ThirdDrugPicWindow.tkPCWin.setPrecriptionTextEx("等待执业药师进行审方", callbackData.PEvent);
					}
				}
				else if (callbackData.PEvent == PharmacistEvent.CE_DRUGGIST_RECV_TASK)
				{
					PelveNo.Instance.WriteLog("审方步骤，收到调度服务信息，类型：PharmacistEvent.CE_DRUGGIST_RECV_TASK，药师已经接收业务");
					setPrecriptionTextEx("药剂师正在审方", callbackData.PEvent);
					SendPCUrl();
				}
				else if (callbackData.PEvent == PharmacistEvent.CE_CHAT_END)
				{
					// The four end events share one pattern: after a transfer, a retrial is
					// offered only if no verdict arrived, and every end event leads to StartTimer.
					if (InRecipeCheck)
					{
						InRecipeCheck = false;
						if (!isPrescriptionChecked)
						{
							ReTrialBtn.Visibility = Visibility.Visible;
						}
						else
						{
							ReTrialBtn.Visibility = Visibility.Hidden;
						}
					}
					if (!isPrescriptionChecked)
					{
						setPrecriptionTextEx("审方已结束", callbackData.PEvent);
					}
					StartTimer();
				}
				else if (callbackData.PEvent == PharmacistEvent.CE_OFF_LINE)
				{
					if (InRecipeCheck)
					{
						InRecipeCheck = false;
						if (!isPrescriptionChecked)
						{
							ReTrialBtn.Visibility = Visibility.Visible;
						}
						else
						{
							ReTrialBtn.Visibility = Visibility.Hidden;
						}
					}
					if (!isPrescriptionChecked)
					{
						setPrecriptionTextEx("执业药师已离线", callbackData.PEvent);
					}
					StartTimer();
				}
				else if (callbackData.PEvent == PharmacistEvent.CE_DRUGGIST_TIMEOUT_EXIT)
				{
					if (InRecipeCheck)
					{
						InRecipeCheck = false;
						if (!isPrescriptionChecked)
						{
							ReTrialBtn.Visibility = Visibility.Visible;
						}
						else
						{
							ReTrialBtn.Visibility = Visibility.Hidden;
						}
					}
					// The timeout exit changes no status text.
					StartTimer();
				}
				else if (callbackData.PEvent == PharmacistEvent.CE_DRUGGIST_EXIT)
				{
					if (InRecipeCheck)
					{
						InRecipeCheck = false;
						if (!isPrescriptionChecked)
						{
							ReTrialBtn.Visibility = Visibility.Visible;
						}
						else
						{
							ReTrialBtn.Visibility = Visibility.Hidden;
						}
					}
					if (!isPrescriptionChecked)
					{
						setPrecriptionTextEx("执业药师离开", callbackData.PEvent);
					}
					StartTimer();
				}
				else if (callbackData.PEvent == PharmacistEvent.Failcode_08_0002)
				{
					// Expects '|'-separated fields: the third is "1" for a pass, and an optional
					// fourth is appended to the rejection text. For example "a|b|1" passes and
					// "a|b|0|x" gives "审方不通过x". Fewer than three fields are logged and ignored.
					string value = callbackData.string_val;
					string[] array = value.Split('|');
					if (array.Length < 3)
					{
						App.OSSLog.Info($"value:{value}, format error");
					}
					else
					{
						isPrescriptionChecked = true;
						CloseBtn.Visibility = Visibility.Visible;
						if (array[2] == "1")
						{
							PrescriptCheck(result: true, "", callbackData.PEvent);
						}
						else
						{
							string text = "审方不通过";
							if (array.Length > 3 && array[3] != null)
							{
								text += array[3];
							}
							PrescriptCheck(result: false, text, callbackData.PEvent);
						}
					}
				}
			}, DispatcherPriority.Normal);
		}

		/// <summary>
		/// Both outcomes freeze the text (pass in green, rejection in red), hide the retrial button
		/// and finish the session through StartTimer.
		/// </summary>
		public void PrescriptCheck(bool result, string reason, PharmacistEvent state)
		{
			if (result)
			{
				setPrecriptionTextEx("审方通过", state, 1);
				setModifyText(flag: false);
				StartTimer();
			}
			else
			{
				setPrecriptionTextEx(reason, state, 2);
				setModifyText(flag: false);
				StartTimer();
			}
		}

		/// <summary>
		/// Sends the same close message as hiding, so listeners are notified both when the window
		/// is hidden and when it is unloaded.
		/// </summary>
		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			isPrescriptionChecked = false;
			StopVideo();
			ThirdPartyPrescriptionBusinessDmn.Instance.Clear();
			Messenger.Default.Send((object)null, "ThirdPrescriptionCheckingWindowClose");
		}

		public void StartVideo()
		{
			consultVideoControl2.Start();
		}

		public void StopVideo()
		{
			consultVideoControl2.Stop();
		}

		/// <summary>
		/// Returns the pharmacist status code unchanged. On a negative code the accounts stay
		/// empty; otherwise every online account is joined with '|', e.g. a, b, c gives "a|b|c",
		/// and an empty list gives "".
		/// </summary>
		private int GetDoctors(int presType, out string doctorAccounts)
		{
			doctorAccounts = "";
			int chainAndWWZPharmacistStatus = OnLinePharmacist.Instance.GetChainAndWWZPharmacistStatus(presType);
			if (chainAndWWZPharmacistStatus < 0)
			{
				PelveNo.Instance.WriteLog("getPharStatusRtv  获取微问诊药师状态失败,且获取连锁药师状态失败");
				return chainAndWWZPharmacistStatus;
			}
			int count = OnLinePharmacist.Instance.AllPharmacistStatus.Count;
			for (int i = 0; i < count; i++)
			{
				doctorAccounts += OnLinePharmacist.Instance.AllPharmacistStatus[i].account;
				if (i != count - 1)
				{
					doctorAccounts += "|";
				}
			}
			return chainAndWWZPharmacistStatus;
		}

		/// <summary>
		/// The returned codes are -101 when the call throws, -102 when there is no response, -103
		/// when resultCode is empty, -104 when it is not numeric, and otherwise the parsed
		/// resultCode. prescription is set only when the response carries data.
		/// </summary>
		private int GetPrescriptionStatus(string busiId, ref GetAuitStatusData prescription)
		{
			ITradeInterface iTradeInterface = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
			GetAuitStatusParam getAuitStatusParam = new GetAuitStatusParam();
			getAuitStatusParam.busiId = busiId;
			getAuitStatusParam.storeId = RequestCachData.Instance.storeID;
			LORVETRO.Trade.Imp.Result<GetAuitStatusData> result = new LORVETRO.Trade.Imp.Result<GetAuitStatusData>();
			try
			{
				iTradeInterface.ExcTrade("ThirdPartyPrescriptionService", "getAuitStatus", getAuitStatusParam, ref result);
				if (result != null)
				{
					if (result.result != null)
					{
						prescription = result.result;
					}
				}
				else
				{
					PelveNo.Instance.WriteLog("GetPrescriptionStatus GetPrescriptionStatus 获取医生详情失败 rsp == null");
					return -102;
				}
			}
			catch (Exception ex)
			{
				PelveNo.Instance.WriteLog("GetPrescriptionStatus GetPrescriptionStatus 获取医生详情失败", ex);
				return -101;
			}
			if (!string.IsNullOrEmpty(result.resultCode))
			{
				int result2 = -104;
				if (!int.TryParse(result.resultCode, out result2))
				{
					result2 = -104;
				}
				return result2;
			}
			return -103;
		}
	}
}
