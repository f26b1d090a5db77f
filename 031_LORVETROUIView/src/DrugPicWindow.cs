/*
 * Shows a prescription page in an embedded browser for one PrescriptionCheckData record and offers
 * follow-up actions that depend on its audit status. InitContext first fills in a missing status
 * or missing accounts by calling SearchPicUrl, then picks which buttons to show, sets the title
 * and navigates to data.Url. SearchPicUrl queries the YiBao service or the APPM web service,
 * depending on prescriptionCheckType, and copies the response into the data field. The retrial
 * button closes this window, fetches the status again and, only for status 0, hands the record to
 * one static PrescriptionCheckingWindow. That window is created on first use and reused
 * afterwards.
 */
using SyreTia.Log;
using DradaRio.SysPara;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// DrugPicWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DrugPicWindow : Window
    {
        /// <summary>
        /// The record every method here reads; InitContext replaces it and SearchPicUrl overwrites
        /// its status, accounts, type, code and URL in place.
        /// </summary>
        public PrescriptionCheckData data = new PrescriptionCheckData();

        /// <summary>
        /// Static, so all DrugPicWindow instances share one checking window; ShowPrescriptionWindow
        /// builds it only while it is null and otherwise shows the existing one again.
        /// </summary>
        public static PrescriptionCheckingWindow kPCWin;

        /// <summary>
        /// Replaced by a new dialog on every click of the dispenser button.
        /// </summary>
        LORVETRO.UI.View.Views.DispenserWindow dw;

        public DrugPicWindow()
        {
            InitializeComponent();
            // Owned by the main window, so in WPF it stays above the main window and closes with
            // it.
            Owner = Application.Current.MainWindow;
            this.MouseDown += DrugPicWindow_MouseDown;
            // Every action button, the error text and the browser host start hidden; InitContext
            // reveals only the ones that apply to the loaded record.
            RetrialBtn.Visibility = Visibility.Hidden;
            DispensingPeopleBtn.Visibility = Visibility.Hidden;
            DP_Text.Visibility = Visibility.Hidden;
            windowsFormsHost.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only stores the record and loads nothing, so InitContext must still be called to show
        /// the page.
        /// </summary>
        public DrugPicWindow(PrescriptionCheckData data) : this()
        {
            this.data = data;

        }

        private void DrugPicWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so dragging is started only for a
            // left press anywhere on the window.
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        public void InitContext(PrescriptionCheckData _data)
        {
            try
            {
                // On null input the host is already visible but no page is loaded and only a log
                // line is written. Any exception, including one from the Uri constructor for a bad
                // URL, is caught and logged rather than passed to the caller.
                this.windowsFormsHost.Visibility = Visibility.Visible;
                if (_data == null)
                {
                    PelveNo.Instance.WriteLog("DrugPicWindow InitContext 处方数据为空");
                    return;
                }
                data = _data;
                // A negative status or empty Accounts is treated as an incomplete record and
                // refreshed from the server first; if that fails, the error text is shown and no
                // page is loaded.
                if (data.PrescriptionStatus < 0 || string.IsNullOrEmpty(data.Accounts))
                {
                    if (SearchPicUrl() != 0)
                    {
                        this.DP_Text.Visibility = Visibility.Visible;
                        this.DP_Text.Text = "获取处方信息失败!";
                        return;
                    }
                }

                if (data.PrescriptionStatus == 0)
                {
                    // Retrial is offered for an unaudited prescription only when both system
                    // parameters allow it; statuses 2 and 100 get no action button at all.
                    if (SystemParasContainer.Instance["kDisableElectPrescription"] == 0 && SystemParasContainer.Instance["kPrescriptionAuditType"] != 1)
                        RetrialBtn.Visibility = Visibility.Visible;
                }
                else if (data.PrescriptionStatus == 1)
                {
                    // For status 1 the dispenser button is shown, except for JiangSuYiBao records,
                    // where it is collapsed.
                    this.DispensingPeopleBtn.Visibility = data?.prescriptionCheckType == PrescriptionCheckType.JiangSuYiBao ? Visibility.Collapsed : Visibility.Visible;
                }

                TitleLabel.Content = GetTitleByAuditStatus(data.PrescriptionStatus);
                PelveNo.Instance.WriteLog("DrugPicWindow uri=" + data.Url);
                Uri myUri = new Uri(data.Url);
                browser.Navigate(myUri);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Returns 0 on success, -1 when the service returns a non-zero code, and -2 when the call
        /// succeeds but leaves res null; data is changed only on success.
        /// </summary>
        private int SearchPicUrl()
        {
            // 处方展示状态。0：未审核，1：已通过，2：未通过，100：无需审核
            SearchPicRsp res = null;


            int i = -1;

            // JiangSuYiBao records go to YiBaoService; all others go to the APPM service, which
            // also receives the current Code.
            if (data.prescriptionCheckType == PrescriptionCheckType.JiangSuYiBao)
            {
                i = DradaRio.Service.YiBaoService.Instance.GetYiBaoPrescriptionCheckData(data.BusiId, ref res);

            }
            else
            {
                i = DradaRio.Service.APPMWebService.Instance.PcSearchPicUrl(data.BusiId, ref res, data.Code);
            }

            if (i != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("获取推药处方单失败, errorCode:{0}", i));
                return -1;
            }

            if (res == null)
            {
                PelveNo.Instance.WriteLog(string.Format("获取推药处方单失败, res==null", i));
                return -2;
            }
            if (data.prescriptionCheckType == PrescriptionCheckType.JiangSuYiBao)
            {
                // For JiangSuYiBao, zycf true gives presTypeCode "2" and false gives "1"; mCAType
                // is copied to the same shared business singleton.
                DradaRio.Business.JiangSuMiAuditPrescriptionBusinessDmn.Instance.presTypeCode = res.zycf ? "2" : "1";
                DradaRio.Business.JiangSuMiAuditPrescriptionBusinessDmn.Instance.mCAType = res.mCAType;
            }

            // The shared pharmacist list is replaced only when the response carries a non-empty
            // list; a missing or empty list keeps the previous value.
            if (res.pharmCaList != null && res.pharmCaList.Count > 0)
            {
                DradaRio.Business.ConsultBusinessDmn.Instance.pharmCaList = res.pharmCaList;
            }
            data.Accounts = res.optionPharms;
            data.PrescriptionStatus = res.status;
            // PrescriptionType becomes 1 when zycf is true but is not reset when it is false, so
            // an earlier 1 stays after a later refresh.
            if (res.zycf)
            {
                data.PrescriptionType = 1;
            }
            // An empty code from the server keeps the existing Code, while Url is overwritten
            // every time with whatever the response holds.
            if (!string.IsNullOrEmpty(res.code))
            {
                data.Code = res.code;
            }
            data.Url = res.url;

            return 0;
        }


        private string GetTitleByAuditStatus(int status)
        {
            // Starts with the fixed prefix and adds a bracketed status suffix, so status 2 yields
            // "处方展示(未通过)"; any status other than 0, 1, 2 or 100 leaves the prefix alone.
            StringBuilder sbResult = new StringBuilder("处方展示");
            if (data.PrescriptionStatus == 0)
            {
                sbResult.Append("(未审核)");
            }
            else if (data.PrescriptionStatus == 1)
            {
                sbResult.Append("(已通过)");
            }
            else if (data.PrescriptionStatus == 2)
            {
                sbResult.Append("(未通过)");
            }
            else if (data.PrescriptionStatus == 100)
            {
                sbResult.Append("(无需审核)");
            }
            return sbResult.ToString();
        }

        private void WebFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Marking the failure handled stops it from being raised further; the exception
            // message is shown in place of the page.
            e.Handled = true;
            this.DP_Text.Visibility = Visibility.Visible;
            this.DP_Text.Text = e.Exception.Message;
            PelveNo.Instance.WriteLog(e.Exception.Message);
        }




        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The message carries a null payload and is sent after Close; only receivers
            // registered for the "DrugPicWindowBackClose" token react to it.
            this.Close();
            // 解决 当处方单不为未审核时候退出处方单会闪烁的问题
            Messenger.Default.Send<object>(null, "DrugPicWindowBackClose");
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This window closes before the status is fetched again, so every rejection in
            // ShowPrescriptionWindow is reported through a prompt and the back-close message
            // rather than here.
            this.Close();
            this.ShowPrescriptionWindow();
        }


        private void ShowPrescriptionWindow()
        {
            try
            {
                // The status is fetched again here, so the checks below use the server's current
                // value rather than the one shown; only status 0 reaches the checking window.
                if (this.SearchPicUrl() != 0)
                {
                    PromptWindow4.Instance.SetPromptText("获取处方信息失败!");
                    Messenger.Default.Send<object>(null, "DrugPicWindowBackClose");
                    return;
                }

                if (data.PrescriptionStatus == 1)
                {
                    PromptWindow4.Instance.SetPromptText("处方已通过审核，不能再次审核!");
                    Messenger.Default.Send<object>(null, "DrugPicWindowBackClose");
                    return;
                }
                if (data.PrescriptionStatus == 2)
                {
                    PromptWindow4.Instance.SetPromptText("处方未通过审核，不能再次审核!");
                    Messenger.Default.Send<object>(null, "DrugPicWindowBackClose");
                    return;
                }
                if (data.PrescriptionStatus != 0)
                {
                    PromptWindow4.Instance.SetPromptText("处方不规范,不能审核!");
                    Messenger.Default.Send<object>(null, "DrugPicWindowBackClose");
                    return;
                }

                // Records whether this call built the window: a new one is opened with Show, while
                // a reused one, which may be hidden, is only made visible.
                bool creat = false;
                if (kPCWin == null)
                {
                    creat = true;
                    kPCWin = new PrescriptionCheckingWindow();
                }
                kPCWin.title_recipe.Text = string.Format("处方展示（{0}）", data.BusiId);

                // JiangSuYiBao records, and all records when kLocalPharmCheck is not 1, use
                // RetrialStart with a flag that is true for PrescriptionType 1; otherwise the
                // local pharmacist flow runs.
                if (data.prescriptionCheckType == PrescriptionCheckType.JiangSuYiBao
                    || SystemParasContainer.Instance["kLocalPharmCheck"] != 1)
                {
                    kPCWin.RetrialStart(data, data.PrescriptionType == 1);
                }
                else
                {
                    kPCWin.LocalPharmRetrial(data);
                }
                // Runs on every open, including each reuse of the same checking window.
                kPCWin.RegistrationEvent();
                if (creat)
                    kPCWin.Show();
                else
                    kPCWin.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("DrugPicWindow ShowPrescriptionWindow() ", ex);
            }
        }

        private void DispensingPeopleBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new DispenserWindow is built each time with this record's BusiId and Code;
            // ShowDialog blocks until it closes.
            this.dw = new Views.DispenserWindow();
            this.dw.busiId = data.BusiId;
            this.dw.code = this.data.Code;
            this.dw.SaveDispenserCallBack += SaveDispenserCallBack;
            this.dw.ShowDialog();
        }

        private void SaveDispenserCallBack(bool result)
        {
            // Only a successful save gives a prompt; a failed save shows nothing here.
            if (result)
            {
                PromptWindow4.Instance.SetPromptText("保存配药人员信息成功");
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
