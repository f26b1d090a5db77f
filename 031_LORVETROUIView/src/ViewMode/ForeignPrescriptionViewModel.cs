/*
 * Takes prescription photos through the consultation SDK, uploads each photo to OSS and submits
 * the collected image addresses for the current store. OnLoad clears the address list and
 * subscribes to SDK callbacks. TakePhoto has the SDK write a photo to a time-named file, and the
 * CustomPhotoFinished callback loads that file on the UI thread for preview. UploadPicture hands
 * the current file to a background upload that appends the returned address, and Submit sends a
 * copy of all addresses from a worker task. Every result leaves as a Messenger message under a
 * string token, which the views listen for.
 */
using BriviNex.VisualCall;
using DradaRio.Business;
using DradaRio.Store;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using JalriNix;
using LORVETRO.Device.VideoSdk;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.View.Views.Common.Prompt;
using SyreTia.Log;
using SyreTia.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace LORVETRO.UI.View.ViewMode
{
    /// <summary>
    /// 国际处方（来华取药）：拍摄处方照片，逐张上传至OSS，提交门店处方图片等待审核
    /// </summary>
    public class ForeignPrescriptionViewModel : ViewModelBase
    {
        public RelayCommand LoadCMD { get; private set; }
        public RelayCommand UnLoadCMD { get; private set; }
        public RelayCommand TakePictureCMD { get; private set; }
        public RelayCommand UploadPictureCMD { get; private set; }
        public RelayCommand SubmitCMD { get; private set; }

        /// <summary>
        /// 已上传的处方图片地址
        /// </summary>
        private readonly List<string> picUrls = new List<string>();

        /// <summary>
        /// 当前图片绝对路径
        /// </summary>
        private string currentPicPath;
        /// <summary>
        /// Time of the latest photo, taken from the server or else from the local clock; it names
        /// both the local file and the OSS folder.
        /// </summary>
        private DateTime remoteTime;

        public ForeignPrescriptionViewModel()
        {
            LoadCMD = new RelayCommand(OnLoad);
            UnLoadCMD = new RelayCommand(OnUnLoad);
            TakePictureCMD = new RelayCommand(TakePhoto);
            UploadPictureCMD = new RelayCommand(UploadPicture);
            // Submit runs on a worker task, so the web-service call is made off the UI thread and
            // its result comes back only as a message.
            SubmitCMD = new RelayCommand(() => Task.Factory.StartNew(Submit));
        }

        private void OnLoad()
        {
            // Clearing on each load keeps addresses from an earlier visit out of the next submit.
            picUrls.Clear();
            // Removing the handler before adding it means a repeated load still leaves one
            // subscription, so each callback is handled once.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
        }

        private void OnUnLoad()
        {
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
        }

        /// <summary>
        /// 拍照
        /// </summary>
        private void TakePhoto()
        {
            string tempPresPath = AppDirectory.GetBaseDir(true) + "TempPres\\";
            if (!Directory.Exists(tempPresPath))
            {
                Directory.CreateDirectory(tempPresPath);
            }
            // When the server time cannot be fetched, the local clock is used and the failure is
            // only logged.
            if (!StoreInfoDmn.Instance.GetRemoteTime(ref remoteTime, 3))
            {
                remoteTime = DateTime.Now;
                PelveNo.Instance.WriteLog("ForeignPrescriptionViewModel 获取服务器时间失败");
            }
            // Names have one-second resolution, so two photos taken within the same second get the
            // same path.
            currentPicPath = tempPresPath + remoteTime.ToString("yyyy-MM-dd-HH-mm-ss") + ".jpg";
            // The SDK writes the file itself, and completion arrives later as CustomPhotoFinished
            // in ConsultSdkCallback.
            ConsultSdk.CustomPhoto(currentPicPath);
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        private void UploadPicture()
        {
            // Before any photo is taken the path is null, and File.Exists gives false for null, so
            // the prompt is shown.
            if (!File.Exists(currentPicPath))
            {
                PromptWindow4.Instance2.SetPromptText("上传图片前请先拍照", true);
                return;
            }
            Messenger.Default.Send<object>(null, "StartUploadPhoto");
            // Path and time are copied into locals, so a photo taken while this upload runs does
            // not change what it sends.
            string picPath = currentPicPath;
            DateTime picTime = remoteTime;
            Task.Factory.StartNew(() => SaveImageToOss(picPath, picTime));
        }

        /// <summary>
        /// 上传处方图片至OSS，结果发给照片控件，有已上传的图片时可以提交
        /// </summary>
        private void SaveImageToOss(string picPath, DateTime picTime)
        {
            string imgUrl;
            // Month and day are not zero-padded, so month 3, day 5 gives auth_pic/<year>/3/5/.
            string directory = "auth_pic/" + picTime.Year + "/" + picTime.Month + "/" + picTime.Day + "/";
            int result = OssSdk.PutObjectWithRemoteTime(picPath, directory, picTime, out imgUrl);
            PelveNo.Instance.WriteLog(string.Format("ForeignPrescriptionViewModel OssSdk.PutObjectWithRemoteTime result={0} ,imgUrl=={1}", result, imgUrl));
            // Success needs both a zero result and a non-empty address; a failed upload adds
            // nothing to the list.
            bool uploaded = result == 0 && !string.IsNullOrEmpty(imgUrl);
            if (uploaded)
            {
                picUrls.Add(imgUrl);
            }
            Messenger.Default.Send(uploaded, "UploadPhotoResult");
            // True once any upload has succeeded since load, counting earlier photos as well as
            // this one.
            Messenger.Default.Send(picUrls.Count > 0, "IsCanSubmit");
        }

        /// <summary>
        /// 提交已上传的处方图片（type：ForeignPrescriptionHome 选的 1 中药 / 0 西药），结果发给页面
        /// </summary>
        private void Submit()
        {
            // Stays the result when the store id does not parse as a long, so no call is made and
            // SubmitPhotoResult is false.
            int ret = -103;
            long storeId;
            if (long.TryParse(RequestCachData.Instance.storeID, out storeId))
            {
                // The request takes a copy of the addresses, not the list that upload tasks append
                // to.
                var req = new SaveStoreRecipePicsReq
                {
                    storeId = storeId,
                    pics = new List<string>(picUrls),
                    type = ConsultBusinessDmn.Instance.IsChineseDrugPres
                };
                var rsp = new Result<object, object>();
                ret = DradaRio.Service.APPMWebService.Instance.CallService("saveStoreRecipePics", req, ref rsp);
            }
            PelveNo.Instance.WriteLog(string.Format("ForeignPrescriptionViewModel saveStoreRecipePics ret={0}", ret));
            // Only a zero code counts as success.
            Messenger.Default.Send(ret == 0, "SubmitPhotoResult");
        }

        public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // Other SDK events are ignored.
            if (callbackData.PEvent == PharmacistEvent.CustomPhotoFinished)
            {
                // The callback may come on any thread, so preview work is queued on the UI
                // dispatcher, where the BitmapImage is then built.
                DispatcherHelper.CheckBeginInvokeOnUI(OnTakePhotoSuccess);
            }
        }

        /// <summary>
        /// 拍照完成，照片发给照片控件预览
        /// </summary>
        private void OnTakePhotoSuccess()
        {
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = new MemoryStream(File.ReadAllBytes(currentPicPath));
            bi.EndInit();
            Messenger.Default.Send(bi, "TakePhotoResult");
        }
    }
}
