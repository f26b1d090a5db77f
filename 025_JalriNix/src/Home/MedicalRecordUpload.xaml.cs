/*
 * Photographs paper records with a document camera, uploads each photo to cloud storage and
 * submits the collected URLs for compliance review. On load, the page subscribes to SDK callbacks
 * and starts the camera preview in a hosted PictureBox. A take-photo click names the file after
 * the server time and the store id, then asks the SDK to capture it. The SDK's snapshot callback
 * becomes a CaptureImageDone message, and its handler loads the file into the preview and the
 * current picture slot. An upload runs on a worker task and marshals every UI change back through
 * the dispatcher. On success, the task stores the URL and advances VM.Index to the next slot. The
 * submit click sends all stored URLs and resets the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AForge.Video.DirectShow;
using DradaRio.Business;
using DradaRio.User;
using BriviNex.VisualCall;
using LORVETRO.UI.StepNode;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using JalriNix.ViewModel;
using LLC;
using System.Threading;
using Aliyun.OSS;
using LORVETRO.Device.VideoSdk;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;

namespace JalriNix.Home
{
    /// <summary>
    /// 远程处方单拍照
    /// </summary>
    public partial class MedicalRecordUpload
    {
        /// <summary>
        /// Empty until a photo is taken; Upload_Click refuses to upload while no file exists at
        /// this path.
        /// </summary>
        private string currentPicPath = ""; //<<<当前拍摄照片路径>>>
        /// <summary>
        /// Set by each photo click and reused by the upload, so the file name and the storage
        /// folder come from the same timestamp.
        /// </summary>
        DateTime remoteTime = DateTime.Now;
        /// <summary>  
        /// 远程处方上传VM  
        /// </summary>  
        public MedicalRecordUploadVM VM;

        private EventHandler<StreamTransferProgressArgs> percent_CallBack;

        /// <summary>
        /// URLs of successfully uploaded pictures, in upload order; this list is what the submit
        /// button sends.
        /// </summary>
        public List<string> imageUrls;
        public MedicalRecordUpload()
        {
            InitializeComponent();
            VM = DataContext as MedicalRecordUploadVM;
            // Raised from ConsultSdkCallback when the SDK reports a snapshot, so the file at
            // currentPicPath has already been written.
            Messenger.Default.Register<object>(this, MessageToken.CaptureImageDone, o =>
            {
                // The bytes are copied into a MemoryStream before the BitmapImage is built, so the
                // image does not depend on the file stream, which the using block closes.
                using (var fs = new FileStream(currentPicPath, FileMode.Open))
                {
					var bytes = new byte[fs.Length];
					fs.Read(bytes, 0, bytes.Length);
					var memStream = new MemoryStream(bytes);
					var bi = new BitmapImage();
					bi.BeginInit();
					bi.StreamSource = memStream;
					bi.EndInit();
					preview.Source = bi;
					// The photo goes into the slot at VM.Index, which UploadThread advances only
					// after a successful upload.
					VM.Pictures[VM.Index].Status = UploadStatus.Capture;
					VM.Pictures[VM.Index].ImageSource = bi;

					// Hides the live preview host so the captured still shows, and swaps the
					// take-photo button for retake while enabling upload.
					wfHost.Visibility = Visibility.Hidden;
					ReUploadBtn.IsEnabled = false;
					ReUploadBtn.Visibility = Visibility.Collapsed;
					UploadBtn.Visibility = Visibility.Visible;
					UploadBtn.IsEnabled = true;
					PhotoBtn.Visibility = Visibility.Collapsed;
					PhotoBtn.IsEnabled = true;
					RePhotoBtn.Visibility = Visibility.Visible;
					RePhotoBtn.IsEnabled = true;
				}
            });
            percent_CallBack = PercentCB;
            remoteTime = DateTime.Now;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription if the page is loaded more than
            // once.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
            // Must be created before Reset, which clears this list.
            imageUrls = new List<string>();
            var filters = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            Reset();
            // Fewer than two video devices means no camera is started. With exactly two, the
            // camera is also refused if either device is named "VDeskCam". With three or more, the
            // camera starts without checking names.
            if (filters.Count <= 2)
            {
                if (filters.Count < 2)
                {
                    MainWindow.kPromptBox.SetPromptText("未找到抓拍仪");
                    return;
                }
                foreach (FilterInfo item in filters)
                {
                    if (item.Name == "VDeskCam")
                    {
                        MainWindow.kPromptBox.SetPromptText("未找到抓拍仪");
                        return;
                    }
                }
            }
            // The preview renders into the WinForms PictureBox through its window handle; a
            // negative result means the camera did not start.
            int rst = ConsultSdk.CustomPhotoStartProxy(pictureBox.Handle, 1280, 1024, 5);
            if (rst < 0)
            {
                MainWindow.kPromptBox.SetPromptText("启动抓拍仪失败");
                return;
            }
        }
        /// <summary>  
        /// 页面关闭  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the camera and unsubscribes, mirroring UserControl_Loaded.
            ConsultSdk.CustomPhotoStop();
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
        }
        /// <summary>  
        /// 拍照  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void Photo_Click(object sender, RoutedEventArgs e)
        {
            var basePath = AppDomain.CurrentDomain.BaseDirectory;
            var builder = new System.Text.StringBuilder(basePath, 200);
            // Adds a separator only if the base directory lacks one, so the folder is always the
            // base directory plus TempPres.
            if (!basePath.EndsWith(@"\") && !basePath.EndsWith(@"/"))
            {
                builder.Append(@"\");
            }
            builder.Append(@"TempPres\");
            var finalPath = builder.ToString();
            if (!Directory.Exists(finalPath))
            {
                Directory.CreateDirectory(finalPath);
            }
            string storeId = AppConfigSetting.GetValue("storeID");
            if (storeId == null)
                storeId = "";

            bool rtv = false;
            // Tries the server time up to three times, sleeping one second between failures on the
            // calling thread; after three failures the local clock is used.
            for (int i = 0; i < 3; i++)
            {
                if (this.GetRemoteTime(ref remoteTime))
                {
                    rtv = true;
                    break;
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
            if (!rtv)
            {
                remoteTime=DateTime.Now;
            }
            // The name is the timestamp in yyyy-MM-dd-HH-mm-ss form, an underscore, the store id
            // (empty if unset) and .jpg.
            currentPicPath = finalPath + remoteTime.ToString("yyyy-MM-dd-HH-mm-ss") + "_" + storeId + ".jpg";
            // The capture completes asynchronously; the result arrives through ConsultSdkCallback
            // and the CaptureImageDone handler.
            ConsultSdk.CustomPhoto(currentPicPath);
            // Stays disabled until the captured image is shown, which blocks a second capture to
            // the same path.
            PhotoBtn.IsEnabled = false;
        }

        /// <summary>  
        /// 重新拍照  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void RePhoto_Click(object sender, RoutedEventArgs e)
        {
            wfHost.Visibility = Visibility.Visible;
            PhotoBtn.Visibility = Visibility.Visible;
            RePhotoBtn.Visibility = Visibility.Collapsed;
            UploadBtn.IsEnabled = false;
            ReUploadBtn.IsEnabled = false;
            ReUploadBtn.Visibility = Visibility.Collapsed;
            // The status change is queued on the dispatcher rather than set directly.
            Dispatcher.BeginInvoke(new Action(() =>
            {                
                VM.Pictures[VM.Index].Status = UploadStatus.Normal;
            }));
        }

        /// <summary>  
        /// 上传图片  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(currentPicPath))
            {
                MainWindow.kPromptBox.SetPromptText("上传图片前请先拍照");
                return;
            }
            // Disables retake and whichever upload button is showing, so no second upload of the
            // same file starts while this one runs.
            RePhotoBtn.IsEnabled = false;
            if (UploadBtn.IsVisible)
                UploadBtn.IsEnabled = false;
            else
                ReUploadBtn.IsEnabled = false;
            Task.Factory.StartNew(UploadThread);
        }

        private void UploadThread()
        {
            var builder = new System.Text.StringBuilder(128);
            var ip = AppConfigSetting.GetValue("FileServerIP");
            var port = AppConfigSetting.GetValue("FileServerPort");
            var httpPort = AppConfigSetting.GetValue("FileServerHttpPort");

            Dispatcher.BeginInvoke(new Action(() =>
            {
                VM.Pictures[VM.Index].Status = UploadStatus.Upload;
            }));
            string imgUrl = "";
            int rtv = -1;
            // Date parts are not zero-padded, so month 3 gives "3/", and the object goes under
            // legal_pic/year/month/day/.
            string tempPath=remoteTime.Year.ToString()+"/"+remoteTime.Month.ToString()+"/"+remoteTime.Day.ToString()+"/";
            string resource = "legal_pic/" + tempPath;

            // Failure is a nonzero result or an empty URL; both lead to the exception state below.
            rtv = OssSdk.PutObjectWithRemoteTime(currentPicPath, resource, remoteTime, out imgUrl);
            if (rtv != 0 || string.IsNullOrEmpty(imgUrl))
            {
                App.OSSLog.Error("图片上传失败");
                if (string.IsNullOrEmpty(imgUrl))
                {
                    SyreTia.Log.PelveNo.Instance.WriteLog(string.Format("MedicalRecordUpload OssSdk.UploadMultipart rtv=={0},imgUrl==null", rtv));
                }
                else
                {
                    SyreTia.Log.PelveNo.Instance.WriteLog(string.Format("MedicalRecordUpload OssSdk.UploadMultipart rtv=={0},imgUrl=={1}", rtv,imgUrl));
                }
                // After a failure, re-upload and retake are offered, and the slot index stays
                // where it is.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    VM.Pictures[VM.Index].Status = UploadStatus.Exception;
                    ReUploadBtn.Visibility = Visibility.Visible;
                    UploadBtn.Visibility = Visibility.Hidden;
                    ReUploadBtn.IsEnabled = true;
                    RePhotoBtn.Visibility = Visibility.Visible;
                    RePhotoBtn.IsEnabled = true;
                }));
                
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    VM.Pictures[VM.Index].Status = UploadStatus.Done;

                    submitBtn.IsEnabled = true;
                    // Success marks the slot done, enables submit and records the URL before the
                    // index moves on.
                    VM.Count++;
                    imageUrls.Add(imgUrl);
                    // Post-increment compares the old index. With index 4, the check 4 > 4 fails,
                    // the index becomes 5 and the camera is offered again. With index 5, the check
                    // passes, the index becomes 6 and the buttons are left as they are.
                    if (VM.Index++ > 4)
                    {
                        return;
                    }
                    wfHost.Visibility = Visibility.Visible;
                    PhotoBtn.Visibility = Visibility.Visible;
                    PhotoBtn.IsEnabled = true;
                    UploadBtn.Visibility = Visibility.Visible;
                    UploadBtn.IsEnabled = false;
                    RePhotoBtn.IsEnabled = true;
                    RePhotoBtn.Visibility = Visibility.Collapsed;
                }));                
            }            
        }

        /// <summary>  
        /// 上传界面内图片点击事件  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var border = sender as Border;
            // Each thumbnail's Tag is bound to its PictureItem, which supplies the enlarged image
            // and its Why text.
            var vm = border.Tag as PictureItem;
            if (vm.ImageSource != null)
            {
                // The popup is opened first so its child is hosted in the visual tree before the
                // walk up to the PopupRoot.
                Popup.IsOpen = true;
                RecipeImg.Source = vm.ImageSource;
                whyText.Text = vm.Why;
                var parent = Popup.Child as DependencyObject;
                do
                {
                    parent = VisualTreeHelper.GetParent(parent);
                    // Matches the popup host by its type name and sizes it to the main window, so
                    // the dimmed backdrop covers the whole window.
                    if (parent != null && parent.ToString() == "System.Windows.Controls.Primitives.PopupRoot")
                    {
                        var point = parent as FrameworkElement;
                        var owner = System.Windows.Application.Current.MainWindow;
                        point.Height = owner.Height;
                        point.Width = owner.Width;
                        break;
                    }
                } while (parent != null);
            }
        }

        public void PercentCallback(int percent, IntPtr user_data)
        {
            // Progress may arrive off the UI thread, so the update is marshalled before touching
            // the bound item at the current index.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                VM.Pictures[VM.Index].Percent = percent;
            });
        }

        public void PercentCB(object sender, StreamTransferProgressArgs args)
        {
        }
        /// <summary>  
        /// 关闭放大界面  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Popup.IsOpen = false;
        }

        /// <summary>
        /// Returns the page to its first-photo state. Clearing currentPicPath makes Upload_Click
        /// refuse until a new photo is taken, and submit stays disabled until an upload succeeds.
        /// </summary>
        public void Reset()
        {
            PhotoBtn.IsEnabled = true;
            PhotoBtn.Visibility = Visibility.Visible;
            UploadBtn.Visibility = Visibility.Visible;
            UploadBtn.IsEnabled = false;
            RePhotoBtn.Visibility = Visibility.Hidden;
            ReUploadBtn.Visibility = Visibility.Hidden;
            submitBtn.IsEnabled = false;
            VM.ResetPictures();
            imageUrls.Clear();
            currentPicPath = "";
            wfHost.Visibility = Visibility.Visible;
        }

        /// <summary>  
        /// 清除照片按钮件  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Reset();
            ReturnDefaultView();
        }

        private void ReturnDefaultView()
        {
            OnBackRequest();
        }
        /// <summary>  
        /// 清除照片按钮件  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Reset();
            ReturnDefaultView();
        }
        /// <summary>  
        /// 提交按钮事件  
        /// </summary>  
        /// <param name="sender"></param>  
        /// <param name="e"></param>  
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Sends every uploaded URL with the user's ftId to the compliance upload service.
            LORVETRO.Trade.Interface.ITradeInterface tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
            LORVETRO.Trade.Compliance.Entries.UploadCaseReq ucReq = new LORVETRO.Trade.Compliance.Entries.UploadCaseReq() { caseList = imageUrls, ftId = UserInfoDmn.Instance.ftId };
            LORVETRO.Trade.Compliance.Entries.Result<string> rsp = new LORVETRO.Trade.Compliance.Entries.Result<string>();
            tradeService.ExcTrade<LORVETRO.Trade.Compliance.Entries.UploadCaseReq, LORVETRO.Trade.Compliance.Entries.Result<string>>("ComplianceService", "pcUploadCase", ucReq, ref rsp);
            // Only the return key "C00010000" counts as success. Any other key, a null response or
            // a missing return code shows the failure prompt and keeps the page's state.
            if (rsp != null && rsp.returnCode != null && string.Equals(rsp.returnCode.key, "C00010000"))
            {
                // A new business is started and the next step is requested before the page is
                // cleared for its next use.
                UserInfoDmn.Instance.StartNewBusiness();
                OnNextRequest();
                Reset();
            }
            else
            {
                MainWindow.kPromptBox.SetPromptText("提交失败");
            }
        }

        public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // The SDK callback is marshalled onto the dispatcher, and only the snapshot event is
            // passed on as CaptureImageDone.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (callbackData.PEvent == PharmacistEvent.TakeSnapshot)
                    Messenger.Default.Send<object>(null, MessageToken.CaptureImageDone);
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }
         /// <summary> 
         /// 获取服务器时间 
         /// </summary> 
         /// <param name="dateTime"></param> 
         /// <returns></returns> 
        private bool GetRemoteTime(ref DateTime dateTime)
        {
            try
            {
                int rtv = -1;
                LORVETRO.Trade.Interface.ITradeInterface tradeService = LORVETRO.APP.IocFactory.BuildFactory.Instance.GetInstance("TradeModule", "tradeService", false) as LORVETRO.Trade.Interface.ITradeInterface;
                LORVETRO.Trade.GetRemoteServerTime.Entries.ResponeEntry.GetRemoteServerTimeRsp rsp = new LORVETRO.Trade.GetRemoteServerTime.Entries.ResponeEntry.GetRemoteServerTimeRsp();
                rtv = tradeService.ExcTrade<LORVETRO.Trade.GetRemoteServerTime.Entries.ResponeEntry.GetRemoteServerTimeRsp>("GetRemoteServerTimeService", "timeCalibration", null, ref rsp);
                if (rtv == 0 && rsp != null)
                {
                    // The timestamp is read as seconds after 1970-01-01, and 28800 seconds (eight
                    // hours) are then added.
                    dateTime = DateTime.Parse("1970-01-01 00:00:00").AddSeconds(rsp.timeStamp);
                    dateTime = dateTime.AddSeconds(28800);
                    return true;
                }
                else
                {
                    // Both a nonzero result and a null response return false, which makes
                    // Photo_Click retry.
                    SyreTia.Log.PelveNo.Instance.WriteLog("MedicalRecordUpload GetRemoteTime  rtv != 0 || rsp == null");
                    return false;
                }
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("MedicalRecordUpload GetRemoteTime", ex);
                return false;
            }
        }
       
    }
}
