/*
 * Shows a QR code for the user to scan and handles the scan result. A valid result stores its
 * openId in UserInfoDmn and moves the flow on. InitResource clears the scanned flag and shows the
 * code, QrCode_ReGet shows it again, and ClearResource hides it. ShowDoctorBtn_Click leaves by a
 * separate named branch instead.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.User;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home.Control;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.JiangSuMedicalInsurance
{
    /// <summary>
    /// Home.xaml 的交互逻辑
    /// </summary>
    public partial class Home : StepNodeBase
    {
        /// <summary>
        /// Stored as the QrcodeDataType flow resource when a scan result is accepted, for later
        /// steps to read.
        /// </summary>
        private const int QrcodeBackDataType = 6;


        public Home()
        {
            InitializeComponent();
        }

        private void Control_Load(object sender, RoutedEventArgs e)
        {
        }

        private void ShowQrcode()
        {
            // The worker task only queues the sizing and display onto the UI thread, so the caller
            // returns without waiting for the control to update.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    qrCode.Width = QrCodeDmn.Instance.GetQrCodeControlWidth(160);
                    qrCode.Height = 160;

                    // Setting IsShow to false first makes the following true a change every time,
                    // even when the code is already shown, as on a re-get.
                    qrCode.IsShow = false;
                    qrCode.IsShow = true;
                }));
            });
        }

        private void qrCode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                var strData = ((ScanQrcodeCallBackRoutedEventArgs)e).StrData;


                WeChatCallBackData<JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>> wechatData = null;
                wechatData = JsonDeal.JsonToObject<WeChatCallBackData<JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug>>>(strData);
                // A result that doesn't parse, or has no openId, is logged and ignored, so the
                // page stays on the QR code.
                if (wechatData == null || string.IsNullOrEmpty(wechatData.openId))
                {
                    PelveNo.Instance.WriteLog("d模式医保二维码返回数据，获取微信用户信息失败");
                    return;
                }

                // Only type 0 is accepted; any other type is logged and dropped.
                if (wechatData.type != 0)
                {
                    PelveNo.Instance.WriteLog("d模式医保二维码返回数据，错误的type");
                    return;
                }


                UserInfoDmn.Instance.openId = wechatData.openId;


                // Flow resources and navigation are queued to the UI dispatcher rather than run
                // inline, so the step change happens on the UI thread.
                GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    this.SetFlowResource("IsHaveMac", true);
                    this.SetFlowResource("QrcodeDataType", QrcodeBackDataType);
                    OnNextRequest();
                }));
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("d模式医保二维码返回数据，", ex);
            }
        }

        public override void InitResource()
        {
            base.InitResource();

            // The flag is reset before the code is shown, so an earlier scan doesn't carry into
            // this visit.
            UserInfoDmn.Instance.IsScaned = false;
            ShowQrcode();
        }

        public override void ClearResource()
        {
            Dispatcher.Invoke(() =>
            {
                qrCode.IsShow = false;
            });
        }

        private void QrCode_ReGet(object sender, RoutedEventArgs e)
        {
            ShowQrcode();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ShowDoctorBtn_Click(object sender, RoutedEventArgs e)
        {
            ConditionNextSkip = "医生状态";
            OnNextRequest();
        }
    }
}
