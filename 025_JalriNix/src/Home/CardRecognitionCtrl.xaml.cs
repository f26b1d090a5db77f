/*
 * Runs the identity-card capture step. It drives a camera through ConsultSdk, and its
 * CardRecognitionViewModel does the photo and the remote recognition. On load it picks card type
 * 1, listens for "IdentificationResult" messages and opens the camera on a background task. The
 * start button calls vm.TakePhoto. When the SDK later raises an identity-capture event, the
 * callback calls vm.getIdCardInfo on the UI thread, and that reads the photo TakePhoto saved.
 * Submit or edit sets ConditionNextSkip to pick the next step, and unloading removes the message
 * and SDK subscriptions and stops capture.
 */
using BriviNex.VisualCall;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Device.VideoSdk;
using DradaRio.Business;
using DradaRio.User;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace JalriNix.Home
{
    /// <summary>
    /// 识别身份证后的确认页面
    /// </summary>
    public partial class CardRecognitionCtrl : StepNodeBase
    {
        /// <summary>
        /// The control owns this view model and binds the page to it. The SDK callback and the
        /// button handlers all act on the same instance.
        /// </summary>
        private CardRecognitionViewModel vm = new CardRecognitionViewModel();

        public CardRecognitionCtrl()
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.OnBackRequest();
        }

        /// <summary>
        /// 提交识别的身份信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_submit_Click(object sender, RoutedEventArgs e)
        {
            // Resets the card type in the shared user info to 0 before submitting.
            UserInfoDmn.Instance.cardType = 0;
            
            // Null lets the flow take its normal next step. A missing name or a badly formatted ID
            // number routes it through the "修改实名信息" branch instead.
            ConditionNextSkip = !string.IsNullOrEmpty(UserInfoDmn.Instance.custName) && IDCardNoHelper.IsCorrectFormat(UserInfoDmn.Instance.IDCardNo) ? null : "修改实名信息";

            // The message set here tells the next step which check failed. The name is checked
            // first, so an empty name hides any ID format error.
            if (string.IsNullOrEmpty(UserInfoDmn.Instance.custName)) SetFlowResource("identiryError", "姓名不能为空");
            else if (!IDCardNoHelper.IsCorrectFormat(UserInfoDmn.Instance.IDCardNo)) SetFlowResource("identiryError", "身份证号错误");
            this.OnNextRequest();
        }

        private void SocialSecurityCard_Checked(object sender, RoutedEventArgs e)
        {
            // Type 2 is the social security card. The view model crops that card's photo before
            // recognition.
            OnCardChecked(2);
        }

        private void IdentityCard_Checked(object sender, RoutedEventArgs e)
        {
            OnCardChecked(1);
        }

        private void OnCardChecked(int type)
        {
            // Setting CardType also raises IsCanStartIdentity, which enables or disables the start
            // button.
            vm.CardType = type;
            identityPrompt.Text = "请点击“开始识别”按钮";
        }



        private void StartIdentificationButton_Click(object sender, RoutedEventArgs e)
        {
            PromptWindow2.Instance.Hide();
            identityPrompt.Text = "正在识别身份中..";
            // Clears the old result before a new photo, so a failed attempt does not leave earlier
            // values on screen.
            vm.Name = "";
            vm.IdNumber = "";
            vm.TakePhoto();
        }

        /// <summary>
        /// 启动抓拍
        /// </summary>
        private void TurnOnTheCamera()
        {
            // Keeps the start button disabled while the camera is starting. It is set true only
            // after the SDK start succeeds.
            vm.IsOpenCamera = false;
            // Removing the handler twice and then adding it once leaves exactly one subscription,
            // even after repeated loads.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
                // The window handle is read on the UI thread before the background task starts,
                // because the task must not touch the UI element.
                IntPtr Handle = pictureBox.Handle;
                Task.Factory.StartNew(() =>
                {
                    //检查设备是否存在
                    AForge.Video.DirectShow.FilterInfoCollection camCollection = new AForge.Video.DirectShow.FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
                    // With exactly two devices, one named "VDeskCam" counts as no camera. With
                    // fewer than two it also stops. With three or more it goes on without checking
                    // names.
                    if (camCollection.Count == 2)
                    {
                        foreach (AForge.Video.DirectShow.FilterInfo device in camCollection)
                        {
                            if (device.Name == "VDeskCam")
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    MainWindow.kPromptBox.SetPromptText("未找到抓拍仪");
                                }));
                                return;
                            }
                        }
                    }
                    else if (camCollection.Count < 2)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MainWindow.kPromptBox.SetPromptText("未找到抓拍仪");
                        }));
                        return;
                    }

                    // Starts capture into the picture box. Any negative return is treated as
                    // failure, and the result is handled on the dispatcher so the UI is updated on
                    // its own thread.
                    int res = ConsultSdk.CustomPhotoStartProxy(Handle, 2560, 2048, 5);
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        //启动抓拍仪失败时,提示用户
                        if (res < 0)
                        {
                            PelveNo.Instance.WriteLog("打开抓拍仪失败" + res);
                            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText("启动抓拍仪失败");
                        }
                        else vm.IsOpenCamera = true;
                    }));
                });
        }

        #region 弘基抓拍仪

        /// <summary>
        /// 抓拍仪回调方法
        /// </summary>
        /// <param name="callbackData"></param>
        public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // SDK callbacks may come from another thread, so all handling is moved to the
            // dispatcher. Only MSG_IDENTITY_CAPTURE is acted on and other events are ignored.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (callbackData.PEvent)
                {
                    case PharmacistEvent.MSG_IDENTITY_CAPTURE:
                        vm.getIdCardInfo();
                        break;
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }
        #endregion

        private void StepNodeBase_Loaded(object sender, RoutedEventArgs e)
        {
            // CardType is set to 1 just before the prompt line, so the prompt below always shows
            // the start hint on load.
            vm.CardType = 1;
            Messenger.Default.Register<bool>(this, "IdentificationResult", OnIdentificationComplete);
            identityPrompt.Text = vm.CardType > 0 ? "请点击“开始识别”按钮" : "请先选择卡类型";
            this.TurnOnTheCamera();
        }
        private void OnIdentificationComplete(bool result)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                identityPrompt.Text = result ? "" : "请点击“开始识别”按钮";
            }));
        }
        /// <summary>
        /// 刷卡界面消除时的操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StepNodeBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes what Loaded set up: the message registration, the running capture and the SDK
            // callback. This stops a dead page from receiving events.
            Messenger.Default.Unregister<bool>(this, "IdentificationResult", OnIdentificationComplete);
            ConsultSdk.CustomPhotoStop();
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
        }

        public override void InitResource()
        {
            // Fills in earlier identity data from the shared user info, but only non-empty values,
            // so blanks never overwrite the fields.
            if (!string.IsNullOrEmpty(UserInfoDmn.Instance.custName)) vm.Name = UserInfoDmn.Instance.custName;
            if (!string.IsNullOrEmpty(UserInfoDmn.Instance.IDCardNo)) vm.IdNumber = UserInfoDmn.Instance.IDCardNo;
        }

        /// <summary>
        /// 清空资源
        /// </summary>
        public override void ClearResource()
        {
            PromptWindow2.Instance.Hide();
            vm.Clear();
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            // Goes to the edit branch whether or not the recognised data is valid.
            ConditionNextSkip = "修改实名信息";
            OnNextRequest();
        }
    }
}
