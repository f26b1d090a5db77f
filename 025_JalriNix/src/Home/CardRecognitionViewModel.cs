/*
 * Holds the state and background work for the identity-card capture page. Its bindable properties
 * drive the page, and IsCanStartIdentity combines camera, card type and busy state. TakePhoto
 * saves a timestamped photo path in currentPicPath and asks ConsultSdk to capture into it.
 * getIdCardInfo, called after the SDK reports a capture, crops that file for social security
 * cards, turns it into base64 and sends it to the getIdCardScanResult service. The result goes
 * back to the page through "IdentificationResult" and "ShowErrorPrompt" messages and into
 * UserInfoDmn.
 */
using BriviNex.VisualCall;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Device.VideoSdk;
using DradaRio.Business;
using DradaRio.User;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries;
using RequestEntry = LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using ResponseEntry = LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using System.Threading.Tasks;

namespace JalriNix.Home
{
    public class CardRecognitionViewModel : ViewModelBase
    {
        private int cardType; //卡类型: 1: 身份证,2: 社保卡,3: 港澳通行证,6: 居住证

        public int CardType
        {
            get { return cardType; }
            // Each setter also raises IsCanStartIdentity, because that property has no field of
            // its own and is computed from these values.
            set { cardType = value; RaisePropertyChanged(() => CardType); RaisePropertyChanged(() => IsCanStartIdentity); }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged(() => Name); }
        }

        private string idNumber;

        public string IdNumber
        {
            get { return idNumber; }
            set { idNumber = value; RaisePropertyChanged(() => IdNumber); }
        }

        /// <summary>
        /// Shared between TakePhoto, which sets it, and getIdCardInfo, which reads, may crop and
        /// then encodes the file it names.
        /// </summary>
        public string currentPicPath = null;

        private bool isOpenCamera;
        /// <summary>
        /// 是否打开了抓拍仪
        /// </summary>
        public bool IsOpenCamera
        {
            get { return isOpenCamera; }
            set { isOpenCamera = value; RaisePropertyChanged(() => IsOpenCamera); RaisePropertyChanged(() => IsCanStartIdentity); }
        }

        private bool isIdentiting;
        /// <summary>
        /// 是否正在识别拍照身份证处理中
        /// </summary>
        public bool IsIdentiting
        {
            get { return isIdentiting; }
            set { isIdentiting = value; RaisePropertyChanged(() => IsIdentiting); RaisePropertyChanged(() => IsCanStartIdentity); }
        }

        public bool IsCanStartIdentity
        {
            get
            {
                // Start is allowed only when the camera is open, a card type above 0 is chosen and
                // no capture or recognition is running.
                return IsOpenCamera && CardType > 0 && !IsIdentiting;
            }
        }

        public void Clear()
        {
            Name = null;
            IdNumber = null;
        }

        public void TakePhoto()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // These busy flags are set from worker threads. The flag is true only while
                    // the capture call runs, and finally always clears it.
                    this.IsIdentiting = true;

                    //拍照
                    string pictureDirectory = GetPictureTempDirectory();
                    // The file name has second-level detail, for example "<base>\TempPres\" plus
                    // the time and "_YBRN.jpg". Two photos in the same second get the same path,
                    // and the later one overwrites the first.
                    currentPicPath = pictureDirectory + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + "_YBRN.jpg";
                    ConsultSdk.CustomPhoto(currentPicPath);
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("抓拍身份证或社保卡失败", ex);
                    // A capture exception reports failure both to the page's prompt text and to
                    // the error prompt.
                    Messenger.Default.Send<bool>(false, "IdentificationResult");
                    Messenger.Default.Send<string>("抓拍仪拍照失败", "ShowErrorPrompt");
                }
                finally
                {
                    this.IsIdentiting = false;
                }
            });
        }


        private string GetImageBase64String(string filePath)
        {
            string serviceInfo = null;
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open))
            {
                byte[] bytes = new byte[fileStream.Length];
                // Reads the whole file in one call into a buffer sized to its length. An empty
                // file gives an empty string, which the caller treats as failure.
                fileStream.Read(bytes, 0, bytes.Length);
                serviceInfo = Convert.ToBase64String(bytes);
            }

            return serviceInfo;
        }

        private string GetPictureTempDirectory()
        {
            string currentDir = AppDomain.CurrentDomain.BaseDirectory;
            System.Text.StringBuilder pictureDirectory = new System.Text.StringBuilder(currentDir, 200);

            // Adds a separator only if the base directory lacks one. For example, "C:\App" becomes
            // "C:\App\TempPres\" and the directory is created if it is missing.
            if (!currentDir.EndsWith(@"\")
                && !currentDir.EndsWith("/"))
            {
                pictureDirectory.Append(@"\");
            }

            pictureDirectory.Append(@"TempPres\");

            string picDir = pictureDirectory.ToString();

            if (!Directory.Exists(picDir))
            {
                Directory.CreateDirectory(picDir);
            }
            return picDir;
        }

        /// <summary>
        /// 获得卡识别人信息并提示异常
        /// </summary>
        /// <param name="imageBase64"></param>
        /// <param name="type"> 1: 身份证,2: 社保卡,3: 港澳通行证,6: 居住证</param>
        /// <returns></returns>
        public ResponseEntry.GetIdCardScanResultData GetIdCardInfoAndPrompt(string imageBase64, int type)
        {
            RequestEntry.GetIdCardScanResultParam param = new RequestEntry.GetIdCardScanResultParam();
            param.imageBase64 = imageBase64;
            param.type = type;
            ResponseEntry.Result<ResponseEntry.GetIdCardScanResultData, Object> scanResult = new ResponseEntry.Result<ResponseEntry.GetIdCardScanResultData, object>();

            int ret = DradaRio.Service.APPMWebService.Instance.CallService<ResponseEntry.GetIdCardScanResultData, object>(
                "APPMWebService", "getIdCardScanResult", param, ref scanResult);

            // Success needs service code 0 plus a non-empty name and ID number. Any other case is
            // logged with the code and values and returns null, and the caller then shows the
            // prompt.
            if (ret == 0 && scanResult?.result != null && !string.IsNullOrEmpty(scanResult?.result?.name) && !string.IsNullOrEmpty(scanResult?.result?.idNo))
            {
                return scanResult.result;
            }
            else
            {
                PelveNo.Instance.WriteLog(string.Format("实名识别失败 code={0}, name=${1}, idNo=${2}", ret, scanResult?.result?.name, scanResult?.result?.idNo));
                return null;
            }


        }

        public void getIdCardInfo()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this.IsIdentiting = true;
                    string serviceInfo = null;

                    // Only social security card photos are cropped, by 100 px on each side. A
                    // 2560×2048 photo becomes 2360×1848 starting at (100,100), and it overwrites
                    // the same file.
                    if (this.CardType == 2) TryCutImage(currentPicPath, 100, 100);
                    serviceInfo = GetImageBase64String(currentPicPath);

                    if (string.IsNullOrEmpty(serviceInfo))
                    {
                        Messenger.Default.Send<string>("获取图片失败", "ShowErrorPrompt");
                        Messenger.Default.Send<bool>(false, "IdentificationResult");
                        return;
                    }

                    // Sends the current CardType, so the service reads the image as that card
                    // type.
                    var result = GetIdCardInfoAndPrompt(serviceInfo, CardType);

                    if (result == null)
                    {
                        Messenger.Default.Send<bool>(false, "IdentificationResult");
                        ShowIdentityErrorPrompt();
                        return;
                    }

                    Name = result.name;
                    IdNumber = result.idNo;
                    // Copies the result into the shared user info, which the control's submit
                    // checks and InitResource prefill read.
                    UserInfoDmn.Instance.custName = Name;
                    UserInfoDmn.Instance.IDCardNo = IdNumber;
                    Messenger.Default.Send<bool>(true, "IdentificationResult");
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("识别身份证或社保卡失败", ex);
                    Messenger.Default.Send<bool>(false, "IdentificationResult");
                    ShowIdentityErrorPrompt();
                }
                finally
                {
                    this.IsIdentiting = false;
                }
            });
        }


        private void ShowIdentityErrorPrompt()
        {
            // Social security cards get a hint to center the card, since their photo was cropped
            // at the edges.
            if (this.CardType == 2)
                Messenger.Default.Send<string>("识别失败:请尽量把“社保卡”放到中间位置", "ShowErrorPrompt");
            else
                Messenger.Default.Send<string>("识别失败", "ShowErrorPrompt");
        }

        private bool TryCutImage(string filePath, int cutWidth, int cutHeight)
        {
            System.Drawing.Bitmap b = null;
            System.Drawing.Bitmap B1 = null;
            try
            {
                b = new System.Drawing.Bitmap(filePath);

                // Keeps the centre after cutting cutWidth from the left and right and cutHeight
                // from the top and bottom. An image too small for that makes a non-positive size,
                // which throws and returns false.
                B1 = b.Clone(new System.Drawing.Rectangle(cutWidth, cutHeight, b.Width - 2 * cutWidth, b.Height - 2 * cutHeight),
                    System.Drawing.Imaging.PixelFormat.Undefined);
                // The source bitmap is released before saving, because a Bitmap built from a path
                // keeps that file locked and saving to the same path would fail.
                b.Dispose();
                B1.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
                return true;
            }
            catch (Exception e)
            {
                // A failure is only written to the console. getIdCardInfo ignores the return value
                // and goes on with the uncropped file.
                System.Console.Write(e.Message);
            }
            finally
            {
                b?.Dispose();
                B1?.Dispose();
            }
            return false;
        }
    }
}
