/*
 * Shows one consultation's detail for staff, working from the business parameter (BusiID, Code)
 * and the record detail that arrive by Messenger. Tapping an audit image opens it in a PicWindow
 * with the dispenser and checker names and, when its auditStatus is 2, its reason. The
 * prescription button fetches the prescription URL and audit status and opens a PrecriptionWindow.
 * The dispenser and checker buttons open a DispenserWindow and keep the entered name, and the
 * price button saves the entered drug total through the trade interface. Unloading clears the
 * parameter, closes every popup and stops listening for messages.
 */
using SyreTia.Utility;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade;
using DradaRio.Service;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// 问诊详情
    /// </summary>
    public partial class ConsultDetail : StepNodeBase
    {
        public ConsultDetail()
        {
            InitializeComponent();
            // The parameter and the detail arrive through these two Messenger tokens, and every
            // action below reads what they stored. Both registrations are removed in Unloaded.
            Messenger.Default.Register<ConsultDetailParameter>(this, "SendDetailParameter", OnGetDetailParameter);
            Messenger.Default.Register<ConsultRecordDetail>(this, "SendDetail", OnGetDetail);
        }

        #region 变量定义
        /// <summary>
        /// 处方展示窗口
        /// </summary>
        PrecriptionWindow dpw;
        /// <summary>
        /// 保存配药人员窗口
        /// </summary>
        DispenserWindow dw;
        /// <summary>
        /// 前审图片写字窗口
        /// </summary>
        PicWindow pw;
        /// <summary>
        /// 药品总价输入窗口
        /// </summary>
        InputDrugPriceWindow inputDrugPriceWindow;
        ConsultRecordDetail detail { get; set; }
        /// <summary>
        /// 问诊详细参数
        /// </summary>
        ConsultDetailParameter detailParameter;
        /// <summary>
        /// 配药药师
        /// </summary>
        private string pharmacistName = null;
        /// <summary>
        /// 核对人
        /// </summary>
        private string checkerName = null;
        #endregion

        #region 前审图片查看
        /// <summary>
        /// p1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void P1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each popup action first closes all four popups, so at most one is open at a time.
            CloseWindow();

            Image clickImage = sender as Image;
            if (clickImage != null)
            {
                int iii = -1;
                // The image's Tag must hold an int numbered from 1, so Tag 1 maps to authPics[0]
                // and Tag 2 to authPics[1]. Any other Tag type throws here, outside the try.
                iii = (int)clickImage.Tag;
                pw = new PicWindow();
                // The names shown are the latest ones, taken either from the detail message or
                // from SaveName.
                pw.SetPic(clickImage.Source, this.pharmacistName, this.checkerName);
                try
                {
                    // The reason is added only when that image's auditStatus is the string 2. A
                    // null authPics or an index past its end throws and is caught, which shows the
                    // prompt while the window still opens.
                    if (detail?.authPics[iii - 1]?.auditStatus != null && detail.authPics[iii - 1].auditStatus.Equals("2"))
                        pw.SetWhy(detail.authPics[iii - 1].auditReason);
                }
                catch (Exception ex)
                {
                    MainWindow.kPromptBox.SetPromptText("获取处方不通过原因失败");
                }
                pw.Show();
            }
        }

        /// <summary>
        /// 收到详情参数
        /// </summary>
        /// <param name="param"></param>
        private void OnGetDetailParameter(ConsultDetailParameter param)
        {
            this.detailParameter = param;
        }

        /// <summary>
        /// 收到处方详情
        /// </summary>
        /// <param name="detail"></param>
        private void OnGetDetail(ConsultRecordDetail detail)
        {
            // A null detail clears the stored detail but leaves the two names as they were. The page
            // binds to the detail's fields and shows its first two audit pictures (authPics): the
            // original while unaudited (auditStatus 0), else the processed one; a relative path is on
            // the file server.
            this.detail = detail;
            DataContext = detail;
            Image[] pics = { pic1, pic2 };
            for (int i = 0; i < pics.Length; i++)
            {
                var pic = detail?.authPics != null && i < detail.authPics.Count ? detail.authPics[i] : null;
                string path = pic == null ? null : ("0".Equals(pic.auditStatus) ? pic.picPath : pic.modifyPicPath);
                if (!string.IsNullOrEmpty(path) && !Regex.IsMatch(path, @"^http(.*?)://(.+?)/(.*)$"))
                    path = string.Format("http://{0}:{1}/{2}", AppConfigSetting.GetValue("FileServerIP"), AppConfigSetting.GetValue("FileServerHttpPort"), path);
                pics[i].Source = string.IsNullOrEmpty(path) ? null : new BitmapImage(new Uri(path));
            }
            if (detail != null)
            {
                this.pharmacistName = detail.dispenser;
                this.checkerName = detail.checker;
            }
        }
        #endregion

        #region 返回点击
        /// <summary>
        /// 返回点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Back_click(object sender, RoutedEventArgs e)
        {
            // When the base class reports redirect events as valid, going back is left to
            // OnBackRequest. Otherwise the frame goes straight to the home page.
            if (this.IsRedrectEventValid)
                this.OnBackRequest();
            else
                MainWindow.MainFrame.Content = MainWindow.kHomePage;
        }
        #endregion

        #region 展示处方单
        /// <summary>
        /// 展示处方单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewPrescription_Click(object sender, RoutedEventArgs e)
        {

            CloseWindow();
            // A value of 1 makes this button do nothing, and so does a missing parameter.
            if (MainWindow.kDisableElectPrescriptionShow == 1)
                return;
            if (detailParameter == null)
                return;
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.SearchPicRsp res = null;
            string code = "";
            code = detailParameter.Code;
            int result = -999;
            // The lookup runs synchronously on the UI thread. A non-success code is logged and
            // prompted, while a success with no url returns silently.
            result = DradaRio.Service.APPMWebService.Instance.PcSearchPicUrl(detailParameter.BusiID, ref res, code);
            if (result != (int)WebSercicerErrorCode.Success)
            {
                App.OSSLog.Info(string.Format("获取推药处方单失败, errorCode:{0}", result));
                MainWindow.kPromptBox.SetPromptText("获取推药处方单失败!");
            }
            else if (res == null || res.url == null) return;
            else
            {
                // CloseWindow has just closed any earlier window, so dpw is not visible here and a
                // new window is normally created.
                if (dpw == null || !dpw.IsVisible)
                    dpw = new PrecriptionWindow();
                string info = "";
                bool isaduit = false;
                bool isaduitPass = false;
                // The status picks the title and the flags: 0 is unaudited with isaduit true, 1 is
                // passed with isaduitPass true, 2 is not passed, and 100 needs no audit. Any other
                // status leaves the title empty and both flags false.
                if (res.status == 0)
                {
                    info = string.Format("处方展示({0})", "未审核");
                    isaduit = true;
                }
                else if (res.status == 1)
                {
                    info = string.Format("处方展示({0})", "已通过");
                    isaduitPass = true;
                }
                else if (res.status == 2)
                    info = string.Format("处方展示({0})", "未通过");
                else if (res.status == 100)
                    info = string.Format("处方展示({0})", "无需审核");
                // The business id and code are set before InitContext. The owner is the main
                // window, so the popup stays above it.
                dpw.prescirptionCheckData.BusiId = detailParameter.BusiID;
                dpw.prescirptionCheckData.Code = code;
                dpw.InitContext(res.url, res.optionPharms, info, isaduit, isaduitPass);
                dpw.Owner = Application.Current.MainWindow;
                dpw.Show();
            }
        }
        #endregion

        #region 输入框点击
        /// <summary>
        /// 关闭所有弹窗
        /// </summary>
        private void CloseWindow()
        {
            // The ?. calls skip popups that were never created.
            dpw?.Close();
            dw?.Close();
            pw?.Close();
            inputDrugPriceWindow?.Close();
        }
        #endregion

        #region 退出
        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StepNodeBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the parameter makes later prescription, name and price actions return early
            // or prompt until a new parameter arrives.
            this.detailParameter = null;
            CloseWindow();
            Messenger.Default.Unregister<ConsultDetailParameter>(this, "SendDetailParameter", OnGetDetailParameter);
            Messenger.Default.Unregister<ConsultRecordDetail>(this, "SendDetail", OnGetDetail);
        }
        #endregion

        #region 输入点击
        #region 配药人
        /// <summary>
        /// 配药人点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DispensingPeopleBtn_Click(object sender, RoutedEventArgs e)
        {
            // Passed by ref so the dialog writes straight into pharmacistName; the default index 1
            // is the title key.
            SaveName(ref pharmacistName);
        }
        #endregion

        #region 保存人名窗口
        /// <summary>
        /// 保存人名
        /// </summary>
        /// <param name="name"></param>
        /// <param name="index"></param>
        private void SaveName(ref string name, int index = 1)
        {
            CloseWindow();
            // Without a parameter there is nothing to save against, so no dialog opens.
            if (detailParameter == null) return;
            dw = new DispenserWindow();
            dw.titleKey = index;
            dw.busiId = detailParameter.BusiID;
            dw.code = detailParameter.Code;
            // The dialog gets the business id and code and reports its own save through
            // SaveDispenserCallBack.
            dw.SaveDispenserCallBack += new Action<bool>(SaveDispenserCallBack);
            // ShowDialog blocks until the dialog closes. The name is replaced only when it returns
            // true with non-empty text, so cancelling or leaving the field blank keeps the
            // previous name.
            bool? confirmed = dw.ShowDialog();
            if (confirmed == true && !string.IsNullOrEmpty(dw?.GetInputText()))
                name = dw?.GetInputText();
        }
        /// <summary>
        /// 保存人名回调
        /// </summary>
        /// <param name="result"></param>
        private void SaveDispenserCallBack(bool result)
        {
            // A false result shows nothing.
            if (result == true)
            {
                MainWindow.kPromptBox.SetPromptText("保存配药人员信息成功");
            }
        }
        #endregion

        #region 输入药品价格
        /// <summary>
        /// 点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PriceBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
            this.inputDrugPriceWindow = new InputDrugPriceWindow();
            // The total is read only when the dialog returns true, and it is saved only if a
            // parameter has arrived.
            bool? confirmed = inputDrugPriceWindow.ShowDialog();
            if (confirmed == true)
            {
                double price = inputDrugPriceWindow.DrugSumPrice;
                if (this.detailParameter != null)
                    this.SaveRecipeAmount(detailParameter.BusiID, detailParameter.Code, price);
                else
                {
                    MainWindow.kPromptBox.SetPromptText("没有业务信息");
                }
            }
        }

        /// <summary>
        /// 保存处方药品总价
        /// </summary>
        /// <param name="busiId"></param>
        /// <param name="code"></param>
        /// <param name="drugTotalAmount"></param>
        /// <returns></returns>
        private int SaveRecipeAmount(long busiId, string code, double drugTotalAmount)
        {
            try
            {
                // The trade service comes from the IoC factory. If the cast gives null, the call
                // below throws, is caught, and ends in the failure prompt.
                LORVETRO.Trade.Interface.ITradeInterface tradeInterFace = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
                LORVETRO.Trade.APPMWebService.Entries.RequestEntry.SaveRecipeAmountParam requestParam = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.SaveRecipeAmountParam();
                requestParam.busiId = busiId;
                requestParam.code = code;
                requestParam.amount = drugTotalAmount;
                LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result responseParam = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result();
                // The call names the APPMWebService service and its saveRecipeAmount method, and
                // fills responseParam by ref.
                tradeInterFace.ExcTrade<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.SaveRecipeAmountParam, LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result>("APPMWebService", "saveRecipeAmount", requestParam, ref responseParam);
                // A non-null response returns its resultCode: 0 prompts success, and any other
                // code logs and shows the server message. A null response or any exception falls
                // through to the generic failure prompt and returns -1.
                if (responseParam != null)
                {
                    if (responseParam.resultCode != 0)
                    {
                        SyreTia.Log.PelveNo.Instance.WriteLog("ConsultDetail 保存药品总价 msg=" + responseParam.msg, SyreTia.Log.PelveNoTypeEnum.Timestamp);
                        MainWindow.kPromptBox.SetPromptText(responseParam.msg);
                    }
                    else
                    {
                        MainWindow.kPromptBox.SetPromptText("保存药品总价成功");
                    }
                    return responseParam.resultCode;
                }
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("ConsultDetail 保存药品总价 ", ex, SyreTia.Log.PelveNoTypeEnum.Timestamp);
            }
            MainWindow.kPromptBox.SetPromptText("保存药品总价失败");
            return -1;
        }
        #endregion

        #region 核对
        /// <summary>
        /// 核对
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkerBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens the same dialog with title key 2 and writes the entered name into checkerName.
            SaveName(ref checkerName, 2);
        }
        #endregion
        #endregion
    }
}
