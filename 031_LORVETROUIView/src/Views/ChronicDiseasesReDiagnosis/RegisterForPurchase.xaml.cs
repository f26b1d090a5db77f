/*
 * Owned window that shows a prescription page in a browser control for purchase registration. It
 * starts with an optional prescription response and replaces it whenever a new one arrives under
 * the "ShowPrescription" token. ShowPrescription maps the prescription status to error messages
 * sent through Messenger and then navigates to the prescription URL. Load shows the current
 * prescription, unload broadcasts a details-clear message, and closing removes the Messenger
 * registration.
 */
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using SearchPicRsp = LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.SearchPicRsp;

namespace LORVETRO.UI.View.Views.ChronicDiseasesReDiagnosis
{
    /// <summary>
    /// RegisterForPurchase.xaml 的交互逻辑
    /// </summary>
    public partial class RegisterForPurchase : Window
    {
        public RegisterForPurchase(SearchPicRsp preRsp = null)
        {
            InitializeComponent();
            prescriptionRsp = preRsp;

            // Registered per instance, so each open window replaces its own response and reloads
            // the page. The registration lasts until OnClosed removes it.
            Messenger.Default.Register<SearchPicRsp>(this, "ShowPrescription", present =>
            {
                prescriptionRsp = present;
                ShowPrescription();
            });
        }

        /// <summary>
        /// 显示窗口重写方法
        /// </summary>
        public new void Show()
        {
            // An owner that was already set is kept; otherwise the application's main window
            // becomes the owner.
            this.Owner = this.Owner ?? Application.Current.MainWindow;
            base.Show();
        }

        public SearchPicRsp prescriptionRsp;
        private bool IsFirst = true;

        //关闭窗口
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region 展示处方
        private void ShowPrescription()
        {
            // Nothing happens when there is no response or no URL. Statuses 0, 100 and 200 send an
            // error message under "ShowModalErrorPrompt", but the page is still loaded for them
            // and for any status value.
            if (!string.IsNullOrEmpty(prescriptionRsp?.url))
            {
                var basePath = AppDirectory.GetBaseDir(true);
                string statusFile = "";
                if (prescriptionRsp.status == 0)
                {
                    Messenger.Default.Send<string>("处方未审核!", "ShowModalErrorPrompt");
                    statusFile = null;
                }
                else if (prescriptionRsp.status == 1)
                {
                    statusFile = basePath + @"Image//PrescriptionStatus//Pass.png";
                }
                else if (prescriptionRsp.status == 2)
                {
                    statusFile = basePath + @"Image//PrescriptionStatus//NotPass.png";
                }
                //处方不合理，不显示处方图片
                else if (prescriptionRsp.status == 100)
                {
                    Messenger.Default.Send<string>("处方无症状描述、或年龄超出限制!", "ShowModalErrorPrompt");
                    statusFile = null;
                }
                else if (prescriptionRsp.status == 200)
                {
                    Messenger.Default.Send<string>("处方没有推荐药品!", "ShowModalErrorPrompt");
                    statusFile = null;
                }
                if (string.IsNullOrEmpty(statusFile) || !System.IO.File.Exists(statusFile))
                {
                    statusFile = null;
                }

                // The URL has to be an absolute URI: new Uri throws on relative or malformed
                // strings, and nothing here catches that.
                Uri outfile = new Uri(prescriptionRsp?.url);
                webService.Navigate(outfile);
            }
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ShowPrescription();
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // A null string is sent under "ConsultDetailsClear" whenever the window unloads, so
            // listeners on that token hear about it.
            Messenger.Default.Send<string>(null, "ConsultDetailsClear");
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unregistering on close stops a closed window from reacting to later
            // "ShowPrescription" messages.
            Messenger.Default.Unregister<SearchPicRsp>(this, "ShowPrescription");
            base.OnClosed(e);
        }
    }
}
