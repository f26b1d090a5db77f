/*
 * A step node in the medicare prescription flow that chooses its layout from the
 * KMedicarePrescription system parameter and shows a QR code when that layout has a phone-scan
 * column. While loaded, it listens for the "OneHour" messenger token and re-shows the QR code each
 * time it arrives. InitResource resets the consult insurance type and the doctor's iscover value,
 * ClearResource hides the QR code, and the button marks the step skippable before asking to move
 * on.
 */
using SyreTia.Log;
using DradaRio;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home.Control;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// 医保处方首页 MedicarePrescriptionHome.xaml 的交互逻辑
    /// </summary>
    public partial class MedicarePrescriptionHome : StepNodeBase
    {
        public MedicarePrescriptionHome()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Set before OnNextRequest so the value is already in the flow when it moves on.
            SetFlowResource("IsCanSkip", true);
            OnNextRequest();
        }

        public override void ClearResource()
        {
            // BeginInvoke queues the hide on the dispatcher, so it runs after this method returns.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                qrCode.IsShow = false;

            }), new object[] { });

        }

        public override void InitResource()
        {
            base.InitResource();

            // 医保购药问诊时插入处方之前将保险类型修改为医保诊疗，避免防止历史值影响功能
            DradaRio.Business.ConsultBusinessDmn.Instance.mInsuranceType = (int)InsuranceType.Medical;
            DradaRio.Doctor.DoctorDmn.Instance.iscover = 1; // 医保诊疗


        }

        private void StepNodeBase_Loaded(object sender, RoutedEventArgs e)
        {

            // Unregistering first means a repeated Loaded event cannot leave two handlers for the
            // same token.
            Messenger.Default.Unregister<object>(this, "OneHour", OneHourFresh);
            Messenger.Default.Register<object>(this, "OneHour", OneHourFresh);

            // 1 shows the phone-scan and local columns with a 1-pixel divider, 2 shows only phone
            // scan, 3 shows only local, and any other value collapses all three and shows no QR
            // code.
            int medicarePrescription = DradaRio.SysPara.SystemParasContainer.Instance["KMedicarePrescription"];
            PelveNo.Instance.WriteLog($"KMedicarePrescription={medicarePrescription}");
            if (medicarePrescription == 1)
            {
                this.phoneScanColumnDefinition.Width = new GridLength(1, GridUnitType.Star);
                this.halvingLineColumnDefinition.Width = new GridLength(1, GridUnitType.Pixel);
                this.localColumnDefinition.Width = new GridLength(1.05, GridUnitType.Star);

                ShowQrcode();// 显示二维码

            }
            else if (medicarePrescription == 2)
            {
                phoneScanColumnDefinition.Width = new GridLength(1, GridUnitType.Star);
                halvingLineColumnDefinition.Width = new GridLength(0, GridUnitType.Pixel);
                localColumnDefinition.Width = new GridLength(0, GridUnitType.Star);

                ShowQrcode();// 显示二维码
            }
            else if (medicarePrescription == 3)
            {
                phoneScanColumnDefinition.Width = new GridLength(0, GridUnitType.Star);
                halvingLineColumnDefinition.Width = new GridLength(0, GridUnitType.Pixel);
                localColumnDefinition.Width = new GridLength(1.05, GridUnitType.Star);
            }
            else
            {
                phoneScanColumnDefinition.Width = new GridLength(0, GridUnitType.Star);
                halvingLineColumnDefinition.Width = new GridLength(0, GridUnitType.Pixel);
                localColumnDefinition.Width = new GridLength(0, GridUnitType.Star);
            }
        }

        private void StepNodeBase_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<object>(this, "OneHour", OneHourFresh);
        }

        /// <summary>
        /// 一个小时刷新一次二维码
        /// </summary>
        /// <param name="obj"></param>
        private void OneHourFresh(object obj)
        {
            ShowQrcode();
        }

        private void ShowQrcode()
        {
            // Queued on the dispatcher so the same path serves both Loaded and the OneHour
            // message; width comes from QrCodeDmn for a height of 200.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                this.qrCode.Width = QrCodeDmn.Instance.GetQrCodeControlWidth(200);
                this.qrCode.Height = 200;
                qrCode.IsShow = true;

            }), new object[] { });
        }

        private void QrCode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
        }
    }
}
