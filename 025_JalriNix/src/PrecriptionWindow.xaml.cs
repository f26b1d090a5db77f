/*
 * Hosts a web page for a prescription in an embedded browser. After the page is shown, it offers
 * either a re-audit button or a dispensing-staff button. InitContext must be called after
 * construction: it reveals the browser host, picks the button and navigates to the URL. Re-audit
 * reuses one PrescriptionCheckingWindow that is static and shared by every instance. Depending on
 * MainWindow.kLocalPharmCheck, it runs either a local retrial or a remote one after fetching
 * pharmacist accounts. Navigation failures are shown in DP_Text instead of raising.
 */
using LORVETRO.APP.IocFactory;
using DradaRio.Service;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views;
using JalriNix.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace JalriNix
{
    /// <summary>
    /// Interaction logic for PrecriptionWindow.xaml
    /// </summary>
    public partial class PrecriptionWindow : Window
    {
        /// <summary>
        /// Static, so every PrecriptionWindow reuses the same checking window once it has been
        /// created.
        /// </summary>
        public static LORVETRO.UI.View.PrescriptionCheckingWindow kPCWin = null;
        /// <summary>
        /// Callers fill BusiId and Code before re-audit. GetAccounts then adds PrescriptionType and
        /// Accounts.
        /// </summary>
        public PrescriptionCheckData prescirptionCheckData = new PrescriptionCheckData();
        LORVETRO.UI.View.Views.DispenserWindow dw = null;
        public PrecriptionWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            this.MouseDown += DrugPicWindow_MouseDown;


            // Every optional control starts hidden. InitContext decides which of them to reveal.
            this.RetrialBtn.Visibility = Visibility.Hidden;
            this.DispensingPeopleBtn.Visibility = Visibility.Hidden;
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
        /// <summary>
        /// The re-audit button wins over the dispensing button. If needRetial is true but
        /// kDisableElectPrescription is not 0, control falls through to the isGetDrug check. An
        /// invalid url makes the Uri constructor throw, and that is only logged, leaving the host
        /// visible.
        /// </summary>
        public void InitContext(string url, string accounts, string title, bool needRetial = false, bool isGetDrug = false)
        {
            prescirptionCheckData.Url = url;
            try
            {
                this.windowsFormsHost.Visibility = Visibility.Visible;
                // 连锁药师重审
                if (needRetial && MainWindow.kDisableElectPrescription == 0)
                {
                    this.RetrialBtn.Visibility = Visibility.Visible;
                }
                else if (isGetDrug)
                {
                    this.DispensingPeopleBtn.Visibility = Visibility.Visible;
                }
                Uri uri = new Uri(url);
                this.browser.Navigate(uri);
            }
            catch (Exception ex)
            {
                App.OSSLog.Info(ex.ToString());
            }
        }

        void WebFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Marking the event handled stops WPF from raising the navigation exception further,
            // and the message is shown inline instead.
            e.Handled = true;
            this.DP_Text.Visibility = Visibility.Visible;
            this.DP_Text.Text = e.Exception.Message;
            App.OSSLog.Info(e.Exception.Message);
        }

        // 关闭
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // 重审
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // This window closes first, so a failed account lookup below leaves neither window on
            // screen.
            this.Close();
            // bl records whether the shared window already existed. An existing one is just made
            // visible again, while a new one needs Show.
            bool bl = true;
            if (null == kPCWin)
            {
                bl = false;
                kPCWin = new LORVETRO.UI.View.PrescriptionCheckingWindow();
            }
            kPCWin.SetTitle(string.Format("处方展示（{0}）", prescirptionCheckData.BusiId));
            if (MainWindow.kLocalPharmCheck == 1)
                kPCWin.LocalPharmRetrial(prescirptionCheckData);
            else
            {
                if (!GetAccounts())
                    return;

                // The second argument is true only when PrescriptionType equals 1.
                kPCWin.RetrialStart(prescirptionCheckData, prescirptionCheckData.PrescriptionType == 1);
            }
            kPCWin.RegistrationEvent();
            if (bl)
                kPCWin.Visibility = Visibility.Visible;//显示处方展示的审核界面
            else
                kPCWin.Show();
        }

        private bool GetAccounts()
        {
            SearchPicRsp item = null;
            // Looks up the prescription by BusiId and Code. Any non-zero error code is logged and
            // aborts the re-audit.
            int errorCode = DradaRio.Service.APPMWebService.Instance.PcSearchPicUrl(prescirptionCheckData.BusiId, ref item, prescirptionCheckData.Code);
            if (errorCode != 0)
            {
                App.OSSLog.Info(string.Format("获取推药处方单失败, errorCode:{0}", errorCode));
                return false;
            }
            else
            {
                // zycf chooses between the two enum values that PrescriptionType may take.
                prescirptionCheckData.PrescriptionType = item.zycf ? (int)LORVETRO.UI.View.ViewModel.AuditPrescriptionTypeEnum.TYPE_ZHONGCHENGYAO : (int)LORVETRO.UI.View.ViewModel.AuditPrescriptionTypeEnum.TYPE_FUJI;
                prescirptionCheckData.Accounts = item.optionPharms;
                return true;
            }
        }

        // 配药人员
        private void DispensingPeopleBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new modal dialog is created on each click. The callback only shows a prompt when
            // saving succeeded, and a failure is silent.
            dw = new LORVETRO.UI.View.Views.DispenserWindow();
            dw.busiId = prescirptionCheckData.BusiId;
            dw.code = prescirptionCheckData.Code;
            dw.SaveDispenserCallBack += SaveDispenserCallBack;
            dw.ShowDialog();
        }

        private void SaveDispenserCallBack(bool result)
        {
            if (result)
                MainWindow.kPromptBox.SetPromptText("保存配药人员信息成功");
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
