/*
 * Backs the About page: it shows the software version and the current year, opens the medical
 * qualification window, and regenerates mini-program QR codes. GetUpdateQrcodeDatas decides from
 * system parameters which QR codes exist, and GetCreateQrcodeBtnVisibility applies the same
 * conditions to show the regenerate button. Regeneration runs on a worker thread that calls
 * GetAndCacheQrcodeData for each item and sends every UI change through the Dispatcher.
 * InitResource first restores the default branding with ResetXAML and then applies a layout chosen
 * by MainWindow.kPicStyle. UpdateQrcodeData pairs a QrcodeKey with its request object.
 */
using DradaRio;
using DradaRio.SysPara;
using LORVETRO.Trade;
using LORVETRO.Trade.WeChatSer.Entries;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.Store;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// 关于界面
    /// </summary>
    public partial class About : StepNodeBase
    {
        /// <summary>
        /// 正在打开的医疗机构资质查询界面
        /// </summary> 
        private InternetHospitalQualification qualificationWindow;
        /// <summary>
        /// 构造函数
        /// </summary>
        public About()
        {
            InitializeComponent();
            // Prefers the configured version string; if it is null, empty or only whitespace, the
            // executing assembly's version number is shown instead.
            version.Text = !string.IsNullOrEmpty(MainWindow.kSoftVersion?.Trim()) ? MainWindow.kSoftVersion : Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The year comes from the local clock each time the page is constructed.
            year.Text = DateTime.Now.Year.ToString();
        }
        /// <summary>
        /// "医疗机构资质"按钮的点击事件
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only one qualification window is kept: any earlier one is closed before the field is
            // replaced, so repeated clicks do not stack windows.
            qualificationWindow?.Close();
            qualificationWindow = new InternetHospitalQualification(StoreInfoDmn.Instance.HospitalQualificationUrl, null);
            // Owning it to the page's host window keeps it above that window and closes it
            // together with that window.
            qualificationWindow.Owner = Window.GetWindow(this);
            qualificationWindow.Show();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closing here stops the qualification window from outliving the page.
            qualificationWindow?.Close();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            createQrcodeBtn.Visibility = GetCreateQrcodeBtnVisibility();

            SetLogoImage();
        }

        private void SetLogoImage()
        {
            // Only style 5 swaps the logo here; every other value keeps whatever the XAML or
            // InitResource set.
            int style = MainWindow.kPicStyle;
            switch (style)
            {
                case 5:
                    logoImage.Source = new BitmapImage(new Uri($"/Image/RenlaDor_logo/logo.png", System.UriKind.Relative));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 重新生成二维码
        /// </summary>
        private void Re_Create_Qrcode_Btn_Click(object sender, RoutedEventArgs e)
        {
            // The requests run on a pool thread so the UI stays responsive, which is why every
            // control access below goes through Dispatcher.Invoke.
            Task.Factory.StartNew(() => {
                Dispatcher.Invoke(() => {
                    // Disabling the button first blocks a second run while this one is in flight;
                    // the finally block re-enables it on every exit, including the early return
                    // for an empty list.
                    createQrcodeBtn.IsEnabled = false;
                });
                try
                {

                    List<UpdateQrcodeData> datas = GetUpdateQrcodeDatas();
                    if (datas == null || datas.Count==0)
                    {
                        return;
                    }
                    foreach (var data in datas)
                    {
                        string errorMsg = null; 
                        // Items are handled one at a time, and Dispatcher.Invoke waits for the
                        // UI-thread delegate, so each prompt is set up before the next request
                        // starts.
                        bool success = GetAndCacheQrcodeData(data, ref errorMsg);
                        Dispatcher.Invoke(() => {

                            string typeText = GetBusinessTypeStr(data);
                            PromptWindow4 prompt = PromptWindow4.getModalWindow();

                            // For example, a failed insurance item with message M reads
                            // 医保二维码生成失败：M; a success never shows the message, even when the server
                            // sent one.
                            typeText = typeText + (success ? "二维码生成成功" : "二维码生成失败");
                            if (!success && !string.IsNullOrEmpty(errorMsg)) typeText = typeText + "：" + errorMsg;
                            prompt.SetPromptText(typeText, true, "确定", null);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // An exception that escapes the loop skips the remaining items and shows one
                    // generic failure prompt.
                    PelveNo.Instance.WriteLog($"生成二维码失败", ex);
                    Dispatcher.Invoke(() => {
                        PromptWindow4 prompt = PromptWindow4.getModalWindow();
                        prompt.SetPromptText("二维码生成失败", true, "确定", null);
                    });
                }
                finally
                {
                    Dispatcher.Invoke(() => {
                        createQrcodeBtn.IsEnabled = true;
                    });
                }
            });
          
        }
        /// <summary>
        /// Maps a QR key to the label used in prompts; any other key gives an empty label, so the
        /// prompt carries only the success or failure text.
        /// </summary>
        public string GetBusinessTypeStr(UpdateQrcodeData data)
        {
            if(data.key==QrcodeKey.WeChatBModelQrcode)
            {
                return "B模式";
            }
            else if (data.key == QrcodeKey.YiBaoRegisterAndPayQrcode)
            {
                return "医保";
            }
            return "";
        }
        /// <summary>
        /// 请求并缓存小程序二维码
        /// </summary>
        /// <param name="dataContext">二维码的数据项</param>
        /// <param name="errorMsg">返回二维码的错误信息</param>
        /// <returns>true 获取数据成功 ，false操作失败</returns>
        private bool GetAndCacheQrcodeData(UpdateQrcodeData dataContext, ref string errorMsg)
        {
            try
            {
                // The request is delegated to QrCodeDmn with the item's key and request object.
                QrcodeData qrcodeData = QrCodeDmn.Instance.UpdateQrcodeData(dataContext.key, dataContext.param);
                if (qrcodeData == null)
                {
                    // A null reply counts as failure and leaves errorMsg unchanged, so the caller
                    // shows no detail.
                    return false;
                }
                // The message is copied before Code is checked, so it reaches the caller either
                // way; only a Code of 0 counts as success.
                errorMsg = qrcodeData.Message;
                if (qrcodeData.Code != 0)//生成小程序失败
                {
                    return false;
                }

                return true; 
            }
            catch (Exception ex)
            {
                // Exceptions are logged and become a false result, so one failing item does not
                // stop the caller's loop.
                PelveNo.Instance.WriteLog($"生成二维码失败", ex);
            }
            return false;
        }
        private List<UpdateQrcodeData> GetUpdateQrcodeDatas()
        {
            // The mini-program type read from Config.xml goes into every request built below.
            string widgetSmallProgramType = ConfigSetting.GetValue("\\Config\\Data\\Config.xml", "WeChatQrocdeVersion");
            List<UpdateQrcodeData> updateQrcodeDataList = new List<UpdateQrcodeData>();
            //b模式
            if (SystemParasContainer.Instance["KCreateCode"] == 0)
            {
                // A KCreateCode of 0 enables the B-mode code.
                updateQrcodeDataList.Add(new UpdateQrcodeData(QrcodeKey.WeChatBModelQrcode, new WeChatCreateQcCodeReq("2", "0", RequestCachData.Instance.storeID, RequestCachData.Instance.getCorrectMacOrDefault(""), "1", widgetSmallProgramType)));
            }

            //医保生成二维码
            if (SystemParasContainer.Instance["KJiangSuMedicalPrescription"] == 1 || SystemParasContainer.Instance["KWelriRenEnable"] == 1)
            {
                // The insurance code is added when either flag is 1, and its request has the same
                // arguments as the B-mode one, differing only by key. With all conditions met the
                // list holds two items; with none it is empty.
                updateQrcodeDataList.Add(new UpdateQrcodeData(QrcodeKey.YiBaoRegisterAndPayQrcode, new WeChatCreateQcCodeReq("2", "0", RequestCachData.Instance.storeID, RequestCachData.Instance.getCorrectMacOrDefault(""), "1", widgetSmallProgramType)));
            }

            return updateQrcodeDataList;
        }
        /// <summary>
        /// Mirrors the conditions of GetUpdateQrcodeDatas: by De Morgan the expression means
        /// KCreateCode == 0 or KJiangSuMedicalPrescription == 1 or KWelriRenEnable == 1. For
        /// example, KCreateCode 2, KJiangSuMedicalPrescription 0 and KWelriRenEnable 1 give
        /// Visible, and the list then holds only the insurance item.
        /// </summary>
        private Visibility GetCreateQrcodeBtnVisibility()
        {
            //b模式 || 医保
             return !(SystemParasContainer.Instance["KCreateCode"] != 0 && SystemParasContainer.Instance["KJiangSuMedicalPrescription"] != 1) || SystemParasContainer.Instance["KWelriRenEnable"] == 1 ? Visibility.Visible : Visibility.Collapsed;

        }
        #region 老字商号配置
       
        public override void InitResource()
        {
            base.InitResource();
            // Resetting first makes every style branch start from the same state; kPicStyle values
            // without a branch keep these defaults.
            ResetXAML();
            if (MainWindow.kPicStyle == 7)
            {
                //医院个性化内容
                OnBelvaLioGeriatricHospital();
            }
            else if (MainWindow.kPicStyle == 8)
            {
                OnGarraTiaHospital();
            }
            else if (MainWindow.kPicStyle == 0)
            {
                // Styles 0 and 9 both blank the branding.
                OnEmpty();
            }
            else if (MainWindow.kPicStyle == 9)
            {
                OnEmpty();
            }
        }
        /// <summary>
        /// 恢复配置
        /// </summary>
        private void ResetXAML()
        {
            // Any exception while applying the defaults is swallowed, so InitResource continues
            // with whatever was set.
            try
            {
                logoDividerLine.Visibility = Visibility.Visible;
                contactUsArea.Visibility = Visibility.Visible;
                companyLogoArea.Visibility = Visibility.Visible;
                copyRightArea.Visibility = Visibility.Visible;
                // The default logo comes from the application's own resources, unlike the branch
                // logos below, which are read from the site of origin.
                logoImage.Source = new BitmapImage(new Uri(@"pack://application:,,,/JalriNix;component/Image/Home/logo.png", UriKind.RelativeOrAbsolute));
                logoImage.MaxWidth = 184;
                companyName.Text = "公司名称：示例科技有限公司";
                // The qualification button starts hidden, and no code in this class makes it
                // visible again.
                checkQualification.Visibility = Visibility.Collapsed;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 医院定制内容
        /// </summary>
        private void OnBelvaLioGeriatricHospital()
        {
            try
            {
                logoDividerLine.Visibility = Visibility.Collapsed;
                contactUsArea.Visibility = Visibility.Collapsed;
                companyLogoArea.Visibility = Visibility.Collapsed;
                copyRightArea.Visibility = Visibility.Collapsed;
                // The logo file is read from the site of origin and may be wider than the default
                // maximum of 184.
                logoImage.Source = new BitmapImage(new Uri(@"pack://SiteOfOrigin:,,,/Image/BelvaLioGeriatricHospital/AboutProgramLogo.png", UriKind.RelativeOrAbsolute));
                logoImage.MaxWidth = 300;
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// 医院定制内容
        /// </summary>
        private void OnGarraTiaHospital()
        {
            try
            {
                logoDividerLine.Visibility = Visibility.Collapsed;
                contactUsArea.Visibility = Visibility.Collapsed;
                companyLogoArea.Visibility = Visibility.Collapsed;
                copyRightArea.Visibility = Visibility.Collapsed;
                // Same layout as the kPicStyle 7 branch, with its own logo file.
                logoImage.Source = new BitmapImage(new Uri(@"pack://SiteOfOrigin:,,,/Image/GarraTiaHospital/AppLogo.png", UriKind.RelativeOrAbsolute));
                logoImage.MaxWidth = 300;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// 按照客户要求、第三方平台配置项为0签名配置无图片、空白文案
        /// </summary>
        private void OnEmpty()
        {
            try
            {
                logoDividerLine.Visibility = Visibility.Collapsed;
                contactUsArea.Visibility = Visibility.Collapsed;
                companyLogoArea.Visibility = Visibility.Collapsed;
                copyRightArea.Visibility = Visibility.Collapsed;
                logoImage.Source = null;
                companyName.Text = "";
                // Hidden rather than Collapsed keeps the button's layout space while the other
                // areas collapse.
                checkQualification.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
            }
               
        }
        #endregion
    }
    /// <summary>
    /// 更新二维码的数据项
    /// </summary>
    public class UpdateQrcodeData
    {
       /// <summary>
       /// 二维码的数据项
       /// </summary> 
        public object param;
        public QrcodeKey key = QrcodeKey.Unkown;
        /// <summary>
        /// The constructor sets both fields; in this file param is always a WeChatCreateQcCodeReq.
        /// </summary>
        public UpdateQrcodeData(QrcodeKey key, object param)
        {
            this.key = key;
            this.param = param;
        }
    }
}
