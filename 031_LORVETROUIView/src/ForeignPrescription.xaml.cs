/*
 * Runs a photo-capture step: on load it resets the upload control, checks for a capture device and
 * starts the capture stream into the upload control's picture handle. Submit state is driven by
 * Messenger tokens. IsCanSubmit toggles the submit button, and SubmitPhotoResult either re-enables
 * the button with a failure prompt or shows a success window and then returns home. Unloading
 * unregisters those tokens, stops the capture and closes prompt windows.
 */
using LORVETRO.UI.StepNode;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views;
using DradaRio.Business;
using LORVETRO.Device.VideoSdk;
using DradaRio;
using AForge.Video.DirectShow;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// ForeignPrescription.xaml 的交互逻辑
    /// </summary>
    public partial class ForeignPrescription : StepNodeBase
    {
        public ForeignPrescription()
        {
            InitializeComponent();
        }
        

        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            this.OnGoHomeRequest();
        }

        /// <summary>
        /// Kept so ShowSuccessWindow can close an earlier window and ClearResource can close it
        /// when the step is cleared.
        /// </summary>
        UploadSuccessWindow successWindow;
        private void StepNodeBase_Loaded(object sender, RoutedEventArgs e)
        {
            uploadUserControl.InitXaml();
            submitBtn.IsEnabled = false;
            // Unregistering before registering keeps repeated Loaded events from stacking a second
            // handler, which would otherwise show the success window twice.
            Messenger.Default.Unregister <bool>(this, "SubmitPhotoResult");
            Messenger.Default.Register<bool>(this, "SubmitPhotoResult", (b) =>
              {
                  // The handler touches controls, so it marshals onto this control's dispatcher
                  // with BeginInvoke.
                  Dispatcher.BeginInvoke(new Action(() => {
                      if (!b)
                      {
                          submitBtn.IsEnabled = true;
                          PromptWindow4.Instance2.SetPromptText("提交失败", false);
                      }
                      else
                      {
                          submitBtn.IsEnabled = false;
                          ShowSuccessWindow();
                      }
                  }));

              });
            Messenger.Default.Unregister<bool>(this, "IsCanSubmit");
            Messenger.Default.Register<bool>(this, "IsCanSubmit", (b) => {
                Dispatcher.BeginInvoke(new Action(() => {
                    submitBtn.IsEnabled = b;
                }));
            });

            // Counts DirectShow video input devices. Fewer than two stops with a prompt; exactly
            // two stops if one of them is named VDeskCam; more than two goes on to start capture
            // without checking names. Example: a count of two that includes VDeskCam returns
            // before capture starts.
            var videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (videoDevices.Count <= 2)//默认有一个fiterinfodevice
            {
                if (videoDevices.Count < 2)//一个虚拟摄像头，一个Filterinfo
                {
                    PromptWindow4.Instance2.SetPromptText("未找到抓拍仪", false);
                    return;
                }
                else
                {
                    foreach(FilterInfo filterInfo in videoDevices)
                    {
                        if (filterInfo.Name=="VDeskCam")//找到虚拟摄像头
                        {
                            PromptWindow4.Instance2.SetPromptText("未找到抓拍仪", false);
                            return;
                        }
                    }
                }
            }
            
            var retVal = ConsultSdk.CustomPhotoStartProxy(this.uploadUserControl.GetPictureHandle(), 1280, 1024, 5);
            // Negative return values are treated as failure: the code is written to the console
            // and the user is prompted.
            if (retVal < 0)
            {
                Console.WriteLine("打开抓拍仪失败" + retVal);
                PromptWindow4.Instance2.SetPromptText("启动抓拍仪失败", false);
            }
        }

        private void StepNodeBase_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<bool>(this, "UploadPhotoResult");
            Messenger.Default.Unregister<bool>(this, "SubmitPhotoResult");
            Messenger.Default.Unregister<bool>(this, "IsCanSubmit");
            // Stops the capture started on load; this also runs when loading returned early,
            // before capture was ever started.
            ConsultSdk.CustomPhotoStop();
            PromptWindow4.CloseAll();
        }

        private void SubmitBtn_Click(object sender, RoutedEventArgs e)
        {
            // Disables submit at once so repeated taps can't resubmit; only an IsCanSubmit message
            // with true or a failed SubmitPhotoResult enables it again.
            PromptWindow4.CloseAll();
            submitBtn.IsEnabled = false;
        }

        private void ShowSuccessWindow()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                successWindow?.Close();
                // ShowDialog blocks until the user closes the success window, and only then does
                // the step request the home screen.
                successWindow = new UploadSuccessWindow("您已提交成功，稍后请到药店中心查看审核结果");
                successWindow.ShowDialog();
                OnGoHomeRequest();

            }));
        }

        public override void ClearResource()
        {
            base.ClearResource();
            this.successWindow?.Close();
        }

        private void UploadUserControl_TakePhoto(object sender, RoutedEventArgs e)
        {
            // A new photo disables submit until an IsCanSubmit message turns it back on.
            submitBtn.IsEnabled = false;
        }
    }
}
