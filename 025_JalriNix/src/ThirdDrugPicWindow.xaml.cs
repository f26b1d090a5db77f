/*
 * Shows a recommended-drug prescription page in an embedded browser. The title reflects doctor and
 * pharmacist audit states, and a re-audit button appears only while both states are 0. InitContext
 * must run first: it keeps the RecommendDrugItem, sets title, refusal reason and button, then
 * navigates to its url. Re-audit asks the trade service for the current status. It proceeds only
 * on status "0", then gathers online pharmacist accounts and hands data and accounts to a
 * ThirdPrescriptionCheckingWindow. That window is static and shared by all instances. Errors are
 * logged and reported through PromptWindow2 rather than thrown.
 */
using DradaRio.Service;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;
using JalriNix.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace JalriNix
{
    /// <summary>
    /// Interaction logic for ThirdDrugPicWindow.xaml
    /// </summary>
    public partial class ThirdDrugPicWindow : Window
    {
        /// <summary>
        /// busiId and code are set by the caller and read when re-audit starts.
        /// </summary>
        public long busiId;
        public string code;
        /// <summary>
        /// Created on first re-audit and reused afterwards by every instance.
        /// </summary>
        public static ThirdPrescriptionCheckingWindow tkPCWin = null;
        /// <summary>
        /// Starts as the item's optionPharms, is replaced by GetDoctors output on re-audit, and is
        /// cleared on unload.
        /// </summary>
        private string accounts = null;
        private RecommendDrugItem data;
        public ThirdDrugPicWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            this.MouseDown += DrugPicWindow_MouseDown;

            this.RetrialBtn.Visibility = Visibility.Hidden;
            this.DP_Text.Visibility = Visibility.Hidden;
            this.windowsFormsHost.Visibility = Visibility.Hidden;

        }


        void DrugPicWindow_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        // 初始化页面
        public void InitContext(RecommendDrugItem rsp)
        {
            try
            {
                data = rsp != null ? rsp : new RecommendDrugItem();
                accounts = rsp.optionPharms;
                this.windowsFormsHost.Visibility = Visibility.Visible;
                // 状态为未审核才会显示审核按钮
                if (rsp.docStatus == 0 && rsp.status == 0)
                    this.RetrialBtn.Visibility = Visibility.Visible;
                else
                    this.RetrialBtn.Visibility = Visibility.Hidden;
                // Examples: docStatus 0 and status 1 give "处方展示(已通过)". docStatus 2 gives
                // "处方展示(医生拒方)" and also shows the refusal reason below.
                TitleLabel.Content = CreateTitle(rsp.docStatus, rsp.status);
                //拒方原因
                if (rsp.docStatus == 2)
                {
                    this.doctorNoPassReason.Text = "拒方原因: " + rsp.docResult;
                    this.doctorNoPassReason.Visibility = Visibility.Visible;
                }
                else
                    this.doctorNoPassReason.Visibility = Visibility.Collapsed;
                SyreTia.Log.PelveNo.Instance.WriteLog("DrugPicWindow uri=" + data.url, SyreTia.Log.PelveNoTypeEnum.FTLOGTYPE_INOUT);
                Uri uri = new Uri(data.url);
                this.browser.Navigate(uri);
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog(ex.ToString(), SyreTia.Log.PelveNoTypeEnum.FTLOGTYPE_INOUT);
            }
        }
        /// <summary>
        /// 获取标题
        /// 医生开方 = 0, 医生未开方 = 1, 医生拒方 = 2
        /// </summary>
        /// <param name="doctorAuditStatus">医生审核状态，1--医生未开方，2--医生拒方</param>
        /// <param name="pharmacistAuditStatus">药师审核状态  0--未审核 1--通过，2--拒绝</param>
        /// <returns>处方展示(结果)</returns>
        string CreateTitle(int doctorAuditStatus, int pharmacistAuditStatus)
        {
            // The doctor state takes priority, and the pharmacist state is only used when the
            // doctor status is 0. An unknown doctor status such as 3 yields null, and an unknown
            // pharmacist status yields "". Both end in the plain "处方展示" title.
            string doctorAuditName = null;
            if (doctorAuditStatus == 0)
                doctorAuditName = GetPharmacistAuditStatusString(pharmacistAuditStatus);
            else
                doctorAuditName = GetDoctorAuditStatusString(doctorAuditStatus);
            if (string.IsNullOrEmpty(doctorAuditName))
                return "处方展示";
            else
                return string.Format("处方展示({0})", doctorAuditName);
        }
        string GetDoctorAuditStatusString(int doctorAuditStatus)
        {
            if (doctorAuditStatus == 1)
                return "医生未开方";
            else if (doctorAuditStatus == 2)
                return "医生拒方";
            return null;
        }
        string GetPharmacistAuditStatusString(int pharmacistAuditStatus)
        {
            if (pharmacistAuditStatus == 0)
            {
                return "未审核";
            }
            else if (pharmacistAuditStatus == 1)
            {
                return "已通过";
            }
            else if (pharmacistAuditStatus == 2)
                return "未通过";
            return "";
        }
        void WebFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            e.Handled = true;
            this.DP_Text.Visibility = Visibility.Visible;
            this.DP_Text.Text = e.Exception.Message;
            App.OSSLog.Info(e.Exception.Message);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // 重审
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The checking window is prepared before this one closes, so data, busiId and code are
            // still available to it.
            ShowThirdPrescriptionWindow();
            Close();
        }
        #region 重审
        #region 显示推药处方审核单确认处方
        private void ShowThirdPrescriptionWindow()
        {
            // bl is true only when the shared window is created here. A new window needs Show,
            // while a reused one is made visible again.
            bool bl = false;
            if (null == tkPCWin) //重审的情况
            {
                bl = true;
                tkPCWin = new ThirdPrescriptionCheckingWindow();
            }
            // Title, BusiId and code are written before the status check, so the shared window
            // holds this prescription's values even when the check below stops the re-audit.
            tkPCWin.title_recipe.Text = string.Format("处方展示（{0}）", this.busiId);
            tkPCWin.BusiId = this.busiId;
            tkPCWin.code = this.code;
            if (!IsCanAuditPrescription()) //判断是否可审核
                return;
            // Any negative lookup result shows a failure prompt. Zero or positive values continue,
            // even when no accounts were found and accounts is "".
            if (GetDoctors(out accounts) < 0)//获取在线药师帐号、应答结果
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText("获取药师失败！");
            else
            {
                tkPCWin.RetrialStart(this.data, accounts);//accounts为在线药师帐号
                tkPCWin.RegistrationEvent(); //审方界面事件注册
                if (bl)
                    tkPCWin.Show();
                else
                    tkPCWin.Visibility = Visibility.Visible;
            }
        }
        #endregion
        #region 判断是否可审核
        bool IsCanAuditPrescription()
        {
            LORVETRO.Trade.ThirdPartyPrescription.Entries.GetAuitStatusData prescription = null;
            // Fails when the call returns non-zero or leaves prescription null. After that, only
            // status "0" allows re-audit, and "1", "2" or anything else each get their own prompt.
            int result = GetPrescriptionStatus(busiId.ToString(), ref prescription);
            if (result != 0 || prescription == null)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog(string.Format("获取处方单失败, errorCode:{0}", result), SyreTia.Log.PelveNoTypeEnum.FTLOGTYPE_INOUT);
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText("获取处方状态失败!");
                return false;
            }
            if (prescription.status == "0")
                return true;
            if (prescription.status == "1")
            {
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText("处方已通过审核，不能再次审核!");
            }
            else if (prescription.status == "2")
            {
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText("处方未通过审核，不能再次审核!");
            }
            else
            {
                LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText("已有审核结果,不能再次审核!");
            }
            return false;
        }
        #endregion
        #region 获取在线药师帐号
        /// <summary>
        /// Builds a "|" separated list of distinct, non-empty pharmacist accounts. For example,
        /// entries a, empty, b, a yield the two accounts a and b joined by "|". With no usable
        /// entries the output stays "". The returned value is the status call's result, passed
        /// through unchanged.
        /// </summary>
        int GetDoctors(out string doctorAccounts)
        {
            doctorAccounts = "";
            int result = OnLinePharmacist.Instance.GetChainAndWWZPharmacistStatus(data.presType);
            if (result < 0)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("getPharStatusRtv  获取微问诊药师状态失败,且获取连锁药师状态失败", SyreTia.Log.PelveNoTypeEnum.FTLOGTYPE_INOUT);
                return result;
            }

            int pharmacistCount = OnLinePharmacist.Instance.AllPharmacistStatus.Count;
            HashSet<string> accounts = new HashSet<string>();
            for (int i = 0; i < pharmacistCount; i++)
            {
                string account = OnLinePharmacist.Instance.AllPharmacistStatus[i].account;
                if (string.IsNullOrEmpty(account))
                    continue;
                accounts.Add(account);
            }
            if (accounts.Count > 0)
                doctorAccounts = string.Join("|", accounts);
            return result;
        }
        #endregion
        #region 获取处方审核结果
        int GetPrescriptionStatus(string busiId, ref LORVETRO.Trade.ThirdPartyPrescription.Entries.GetAuitStatusData prescription)
        {

            // Error codes: -101 if the call throws, -102 if it leaves no result, -103 if
            // resultCode is empty and -104 if resultCode is not an integer. Otherwise the parsed
            // resultCode is returned, so "0" yields 0 and counts as success.
            var trade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
            LORVETRO.Trade.ThirdPartyPrescription.Entries.GetAuitStatusParam jsonParameters = new LORVETRO.Trade.ThirdPartyPrescription.Entries.GetAuitStatusParam();
            jsonParameters.busiId = busiId;
            jsonParameters.storeId = LORVETRO.Trade.RequestCachData.Instance.storeID;
            var result = new LORVETRO.Trade.Imp.Result<LORVETRO.Trade.ThirdPartyPrescription.Entries.GetAuitStatusData>();
            try
            {
                trade.ExcTrade<LORVETRO.Trade.ThirdPartyPrescription.Entries.GetAuitStatusParam, LORVETRO.Trade.Imp.Result<LORVETRO.Trade.ThirdPartyPrescription.Entries.GetAuitStatusData>>("ThirdPartyPrescriptionService", "getAuitStatus", jsonParameters, ref result);
                if (result == null)
                {
                    SyreTia.Log.PelveNo.Instance.WriteLog("GetPrescriptionStatus GetPrescriptionStatus 获取医生详情失败 rsp == null", SyreTia.Log.PelveNoTypeEnum.FTLOGTYPE_INOUT);
                    return -102;
                }
                // prescription is left unchanged when the response has no payload, which is why
                // the caller also checks it for null.
                if (result.result != null)
                    prescription = result.result;
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("GetPrescriptionStatus GetPrescriptionStatus 获取医生详情失败", ex, SyreTia.Log.PelveNoTypeEnum.FTLOGTYPE_INOUT);
                return -101;
            }
            if (string.IsNullOrEmpty(result.resultCode))
            {
                return -103;
            }
            int code = -104;
            if (!int.TryParse(result.resultCode, out code))
            {
                code = -104;
            }
            return code;
        }
        #endregion
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            accounts = null;
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the space below the header, keeping a 4-pixel margin. A 600-high window with a
            // 40-high header gives a 556-high host.
            this.windowsFormsHost.Height = this.Height - this.head.ActualHeight - 4;
        }
    }
}
