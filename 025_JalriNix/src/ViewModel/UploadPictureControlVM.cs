/*
 * Drives a photo upload panel. The user takes photos through ConsultSdk; each photo is uploaded to
 * object storage, its URL is registered with a backend, and the results fill a fixed row of
 * PictureItem slots. The flow goes through three steps. TakePhoto asks the SDK to save a photo to
 * a timestamped local path. ConsultSdkCallback, on CustomPhotoFinished, loads that file into the
 * slot at Index. UploadPicture then, on a background task, uploads the file, records the URL with
 * one of two backends chosen by business type, and advances Index. currentPicPath, remoteTime and
 * Index are shared across these steps, so a photo must be taken before upload, and OnLoad must run
 * to subscribe the SDK callback.
 */
using BriviNex.VisualCall;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Device.VideoSdk;
using DradaRio.Business;
using DradaRio.Prescription;
using DradaRio.Store;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.APP.IocFactory;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.YiBaoService.Entries;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using JalriNix.Home;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq.Expressions;
using System.Net.Cache;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace JalriNix.ViewModel
{
    public class UploadPictureControlVM : ViewModelBase
    {
        #region 属性
        //图片数量
        private int pictureCount=8; 
        /// <summary>
        /// Number of slots that ResetPictures creates. OnLoad rejects any value outside 0 to 20.
        /// </summary>
        public int PictureCount
        {
            get { return this.pictureCount; }
            set { pictureCount = value;
            RaisePropertyChanged("PictureCount");
            }
        }

        //拍照数量
        private int _count;
        /// <summary>
        /// Number of successful uploads. ResetPictures sets it to zero and SaveUrlWhenInTask
        /// increments it.
        /// </summary>
        public int Count
        {
            get { return _count; }
            set { _count = value; RaisePropertyChanged("Count"); }
        }

        //图片索引
        public int Index { get; set; }

        /// <summary>
        /// Index selects the slot that every action works on. It advances only after a successful
        /// upload and stops at the last slot, so later uploads overwrite that slot.
        /// </summary>
        private ObservableCollection<PictureItem> pictures;
        public ObservableCollection<PictureItem> Pictures
        {
            get { return pictures; }
            set { pictures = value; RaisePropertyChanged(() => Pictures); }
        }
        #endregion

        #region 命令
        public RelayCommand LoadCMD { get; private set; }
        public RelayCommand UnLoadCMD { get; private set; }
        public RelayCommand TakePictureCMD { get; private set; }
        public RelayCommand ReTakePictureCMD { get; private set; }
        public RelayCommand UploadPictureCMD { get; private set; }
        #endregion
        #region 其他
        /// <summary>
        /// 当前图片绝对路径
        /// </summary>
        protected string currentPicPath;
        /// <summary>
        /// Taken from the server when possible. It names both the local file and the storage
        /// folder, which ties a photo to its upload path.
        /// </summary>
        private DateTime remoteTime;
        #endregion
        //构造
        public UploadPictureControlVM()
        {
            this.Pictures = new ObservableCollection<PictureItem>();
            LoadCMD = new RelayCommand(OnLoad);
            UnLoadCMD = new RelayCommand(OnUnLoad);
            TakePictureCMD = new RelayCommand(TakePhoto);
            ReTakePictureCMD = new RelayCommand(ReTakePhoto);
            UploadPictureCMD = new RelayCommand(UploadPicture);
            //修改审方返回图片url
            Messenger.Default.Register<string[]>(this, MessageToken.UPLOAD_PIC_RESULT, s => {
                // Message layout as read here: s[0] is the picture ID, s[1] the image URL, s[2] a
                // status where anything other than "1" means rejected, and s[3] the rejection
                // reason. Only the first slot with a matching PicID is updated.
                foreach (var pic in pictures)
                {
                    if (pic.PicID == s[0])
                    {
                        if (s[2] != "1")
                        {
                            //如果图片信息不符合要求
                            pic.Why = "不通过原因：" + s[3];
                        }
                        // The shown image is replaced by the URL from the message, loaded with a
                        // cache-if-available policy, whether or not the picture passed.
                        pic.ImageSource = new BitmapImage(new Uri(s[1]), new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable));
                        break;
                    }
                }
            });
        }
        #region 函数
        /// <summary>
        /// 重置图片
        /// </summary>
        public void ResetPictures()
        {
            // Fills exactly PictureCount empty Default slots and points Index back at the first
            // one. For example, with the default of 8, Pictures holds 8 items afterwards.
            if (pictures == null)
                this.pictures = new ObservableCollection<PictureItem>();
            this.Pictures.Clear();
            this.Count = this.Index = 0;
            for (int i = 0; i < this.PictureCount; i++)
            {
                this.Pictures.Add(new PictureItem()
                {
                    Status = (int)PictureStatus.Default
                });
            }
        }

        /// <summary>
        /// OnLoad
        /// </summary>
        private void OnLoad()
        {
            remoteTime = DateTime.Now;
            // Unsubscribing first keeps the handler from being attached twice when the view loads
            // again.
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
            ConsultBussinessControl.Instance.ConsultSdkCallback += ConsultSdkCallback;
            // PictureCount must be between 0 and 20; any other value makes loading fail with an
            // exception.
            if (PictureCount < 0 || PictureCount > 20)
            {
                throw new Exception("上传的图片数量异常");
            }
        }
        /// <summary>
        /// OnUnLoad
        /// </summary>
        private void OnUnLoad()
        {
            ConsultBussinessControl.Instance.ConsultSdkCallback -= ConsultSdkCallback;
        }
        /// <summary>
        /// 拍照
        /// </summary>
        private void TakePhoto()
        {
            // Photos go into a TempPres folder under the base directory, which is created on
            // demand.
            string tempPresPath = AppDirectory.GetBaseDir(true) + "TempPres\\";
            if (!Directory.Exists(tempPresPath))
            {
                Directory.CreateDirectory(tempPresPath);
            }
            string taskId = !string.IsNullOrWhiteSpace(PrescriptionData.Instance?.TaskId) ? PrescriptionData.Instance.TaskId : "";
            // If the server time cannot be fetched, the local clock is used instead and the
            // failure is logged.
            if (!StoreInfoDmn.Instance.GetRemoteTime(ref remoteTime, 3))
            {
                remoteTime = DateTime.Now;
                PelveNo.Instance.WriteLog("FT.UI.View  UploadPictureControl 获取服务器时间失败");
            }
            // For example, a time of 14:05:09 gives a name whose time part is 14-05-09, followed
            // by an underscore, the task ID and .jpg. With no task ID the name ends in _.jpg. Two
            // photos taken in the same second share a path.
            currentPicPath = tempPresPath + remoteTime.ToString("yyyy-MM-dd-HH-mm-ss") + "_" + taskId + ".jpg";
            // OnTakePhotoSuccess reads the file back from currentPicPath when the SDK reports
            // CustomPhotoFinished.
            ConsultSdk.CustomPhoto(currentPicPath);
        } 
        /// <summary>
        /// 重新拍摄
        /// </summary>
        private void ReTakePhoto()
        {
            // Only the current slot's status is reset. The file at currentPicPath and the slot's
            // image are left as they are.
            Pictures[Index].Status = (int)PictureStatus.Default;
        }
        /// <summary>
        /// 上传图片
        /// </summary>
        private void UploadPicture()
        {
            // Without a photo on disk, the user is prompted and nothing is sent, not even
            // StartUploadPhoto.
            if (!File.Exists(currentPicPath))
            {
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(()=> {
                    PromptWindow4.Instance2.SetPromptText("上传图片前请先拍照",true);
                }));
                return;
            }
            // StartUploadPhoto is sent before the task check, so listeners receive it even when
            // the upload is then refused.
            Messenger.Default.Send<object>(null, "StartUploadPhoto");
            // When kInTask is false, the user is told the business has ended and no upload
            // happens.
            if (!ConsultPage.kInTask)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                {
                    MainWindow.kPromptBox.SetPromptText("业务已结束, 无法上传");
                }));
            }
            else
            {
                // Upload and registration run on a background task. The slot moves from Uploading
                // to Failed or Success, and UploadPhotoResult reports the outcome.
                Task.Factory.StartNew(() =>
                {
                    Pictures[Index].Status = (int)PictureStatus.Uploading;
                    string imgUrl = null;
                    // 1.上传图片
                    if (!SaveImageToOss(ref imgUrl)) {
                        return;
                    }
                    // 2.通知会话
                    SaveUrlWhenInTask(imgUrl);
                }); 
            }
        }

        /// <summary>
        /// 上传处方图片至OSS.
        /// </summary>
        /// <param name="imgUrl">处方上传后的地址.</param>
        /// <returns>是否上传成功.</returns>
        private bool SaveImageToOss(ref string imgUrl)
        {
            int result = -1;
            // The storage folder is built from remoteTime without zero padding. For example, month
            // 3 and day 7 give auth_pic/<year>/3/7/.
            string suffix = remoteTime.Year.ToString() + "/" + remoteTime.Month.ToString() + "/" + remoteTime.Day.ToString() + "/";
            string fileName = "auth_pic/" + suffix;
            result = OssSdk.PutObjectWithRemoteTime(this.currentPicPath, fileName, remoteTime, out imgUrl);
            PelveNo.Instance.WriteLog(string.Format("UploadPictureControl OssSdk.PutObjectWithRemoteTime result={0} ,imgUrl==", result) + imgUrl);
            // Either a nonzero result code or an empty URL counts as failure. This method itself
            // marks the slot Failed and sends UploadPhotoResult false, so the caller only has to
            // stop.
            if (result != 0 || string.IsNullOrEmpty(imgUrl))
            {
                PelveNo.Instance.WriteLog("图片上传失败");
                Pictures[Index].Status = (int)PictureStatus.Failed;
                Messenger.Default.Send(false, "UploadPhotoResult");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 上传单个处方图片地址至问诊后台.
        /// </summary>
        /// <param name="imgUrl">图片处方云服务器地址.</param>
        private void SaveUrlWhenInTask(string imgUrl)
        {
            string picId = null;
            // SavePicUrl chooses the backend. On failure the slot becomes Failed and false is
            // broadcast, as with a storage failure.
            if (!SavePicUrl(imgUrl, ref picId))
            {
                Pictures[Index].Status = (int)PictureStatus.Failed;
                Messenger.Default.Send(false, "UploadPhotoResult");
                return;
            }
            // A missing ID becomes "0". The SaveWelrirenPicUrl path always produces this, because
            // it never sets picId.
            picId = string.IsNullOrEmpty(picId) ? "0" : picId;
            // The SDK receives the URL and the ID separated by a newline, for example the URL
            // followed by a newline and 0.
            string imgSend = string.Format("{0}\n{1}", imgUrl, picId);
            //4.上传图片成功  发送后台
            ConsultSdk.CustomSendFileParam(imgSend);
            Pictures[Index].PicID = picId;
            Pictures[Index].ImageUrl = imgUrl;
            Pictures[Index].Status = (int)PictureStatus.Success;
            Count++;
            // Index stops at the last slot. For example, with 8 slots Index stays at 7 after the
            // eighth success.
            if (Index < Pictures.Count - 1)
            {
                Index++;
            }
            Messenger.Default.Send(true, "UploadPhotoResult");
        }

        /// <summary>
        /// 上传处方地址到问诊后台
        /// </summary>
        /// <param name="imgUrl">处方图片云服务器地址</param>
        /// <param name="picId">处方的唯一标识</param>
        /// <returns>上传是否成功</returns>
        private bool SaveZenlaviaPicUrl(string imgUrl, ref string picId)
        {
            UploadPicRes picRes = null;
            bool result = false;
   
            // A nonzero return from UploadPicPath, or a reply without a picId, is logged and
            // returns false with picId left untouched.
            if (APPMWebService.GetInstance().UploadPicPath(imgUrl, PrescriptionData.Instance.TaskId, ref picRes) != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("上传处方写入数据库记录失败, imgUrl:{0}", imgUrl));
            }
            else if (picRes?.picId == null)
            {
                PelveNo.Instance.WriteLog(string.Format("上传处方写入数据库返回结果失败"));
            }
            else
            {
                picId = picRes.picId;
                result = true;
            }
            
            return result;
        }

        /// <summary>
        /// 上传处方地址到问诊后台
        /// </summary>
        /// <param name="imgUrl">处方图片云服务器地址</param>
        /// <param name="picId">处方的唯一标识</param>
        /// <returns>上传是否成功</returns>
        private bool SaveWelrirenPicUrl(string imgUrl, ref string picId)
        {
            // This backend receives the whole list: every slot's existing ImageUrl plus the new
            // imgUrl, which has not yet been stored in its slot at this point. picId is never set
            // here.
            SavePresCertificateUrlsParam param = new SavePresCertificateUrlsParam();
            try
            {
                param.certificateUrls = new List<string>();
                foreach (PictureItem item in Pictures)
                {
                    if (!string.IsNullOrEmpty(item.ImageUrl))
                        param.certificateUrls.Add(item.ImageUrl);
                }
                param.certificateUrls.Add(imgUrl);
                // TaskId must parse as a long. Otherwise the exception is caught, logged, and
                // false is returned.
                param.presId = long.Parse(PrescriptionData.Instance.TaskId);
                var result = new LORVETRO.Trade.YiBaoService.Entries.Result<object>();
                var _tradeService = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
                _tradeService.ExcTrade<SavePresCertificateUrlsParam, LORVETRO.Trade.YiBaoService.Entries.Result<object>>("YiBaoService", "SavePresCertificateUrls",
                    param, ref result);
                // Only resultCode 0 counts as success. A null result counts as failure.
                if (result != null && result.resultCode == 0)
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("上传处方地址到数据库失败 SaveWelrirenPicUrl:", e);
                return false;
            }
        }


        private bool SavePicUrl(string imgUrl, ref string picId)
        {
            // Business keys in the medical insurance group go to the list-based service; every
            // other key goes to the per-picture service.
            if (isMedicalInsuranceSave())
            {
                return SaveWelrirenPicUrl(imgUrl, ref picId);
            }
            else
            {
                return SaveZenlaviaPicUrl(imgUrl, ref picId);
            }
        }
        private bool isMedicalInsuranceSave()
        {
            // Three EntryType values make up the medical insurance group. BusinessKey is compared
            // against each one with Equals.
            EntryType[] medical = { EntryType.EntryTypeMedicalInsurance,
                         EntryType.EntryTypeMedicalInsuranceMobile,
                         EntryType.EntryTypeRCLinkageAID};
            foreach (var item in medical)
            {
                if (item.Equals(ConsultBusinessDmn.Instance.BusinessKey))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// ConsultSdk callback.
        /// </summary>
        /// <param name="callbackData">callback data.</param>
        public void ConsultSdkCallback(ConsultSDKCallbackData callbackData)
        {
            // Slot updates and BitmapImage creation are moved onto the UI thread. Events other
            // than CustomPhotoFinished are ignored.
            DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
            {
                switch (callbackData.PEvent)
                {
                    case PharmacistEvent.CustomPhotoFinished:
                        OnTakePhotoSuccess();
                        break;
                    default:
                        break;
                }
            }));
        }

        /// <summary>
        /// on take photo succeed.
        /// </summary>
        private void OnTakePhotoSuccess()
        {
            BitmapImage bi = new BitmapImage();
            // The file is read fully into memory before the BitmapImage is initialised. The bitmap
            // therefore keeps no handle on the file once the using block ends, and the file stays
            // free for upload.
            using (FileStream fs = new FileStream(this.currentPicPath, FileMode.Open))
            {
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, bytes.Length);
                MemoryStream ms = new MemoryStream(bytes);
                bi.BeginInit();
                bi.StreamSource = ms;
                bi.EndInit();
            }
            // Uploaded here marks a photo that has been captured and shown but not yet sent. The
            // bitmap is also broadcast as TakePhotoResult.
            Pictures[Index].Status =(int)PictureStatus.Uploaded;
            Pictures[Index].ImageSource = bi;
            Messenger.Default.Send<BitmapImage>(bi, "TakePhotoResult");
        } 
        #endregion
    }
}
