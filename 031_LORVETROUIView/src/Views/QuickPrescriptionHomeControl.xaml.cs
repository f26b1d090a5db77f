/*
 * The first step of the quick prescription flow, which shows a QR code with the QuickPrescription
 * key and waits for its scan callback. InitResource sets the key, shows the code and clears
 * UserInfoDmn. The callback parses the WeChat payload and ignores any type other than 0. On a
 * parse failure, a non-zero code or an exception, it prompts and returns to home; otherwise it
 * records IsHaveMac and the data type and requests the next step. IsWait makes only the first
 * accepted callback advance until showQrCode clears it, and the refresh button re-shows the code
 * no more often than every three seconds.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.User;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views.Home.Control;
using System;
using System.Windows;

namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// QuickPrescriptionHomeControl.xaml 快速处方 首页
    /// </summary>
    public partial class QuickPrescriptionHomeControl : StepNodeBase
    {

        /// <summary>
        /// Set once a scan is accepted and cleared by showQrCode, so later callbacks for the same
        /// code are dropped.
        /// </summary>
        private bool IsWait;
        /// <summary>
        /// MinValue so that the first refresh click always passes the interval check.
        /// </summary>
        private DateTime lastClickTime = DateTime.MinValue;

        const int maxValidTime = 3; // 手动刷新的最小间隔（秒）


        public QuickPrescriptionHomeControl()
        {
            InitializeComponent();
        }

        private void Err_CallBack(object sender, RoutedEventArgs e)
        {
        }

        private void realNameQrcode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the event args are not ScanQrcodeCallBackRoutedEventArgs, the direct cast
                // throws, and the catch shows the failure prompt.
                WeChatCallBackData<QuickPrescriptionData<SyreTia.DataDefine.Entity.Drug.PcDrug>> em = JsonDeal.JsonToObject<WeChatCallBackData<QuickPrescriptionData<SyreTia.DataDefine.Entity.Drug.PcDrug>>>(((ScanQrcodeCallBackRoutedEventArgs)e)?.data?.rawData);

                if (em == null)
                {
                    ShowGetDoctorPrompt("获取微信用户信息失败！");
                    return;
                }

                // A non-zero type is only logged: no prompt, and the flow stays on this step.
                if (em.type != 0)
                {
                    PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.QuickPrescriptionHomeControl  ScanQrcodeCallBack data.type=" + em?.type);
                    return;
                }
                if (em.code != 0)
                {
                    ShowGetDoctorPrompt("获取微信用户信息失败！");
                    return;
                }
                if (IsWait)
                {
                    return;
                }
                IsWait = true;
                // Invoke is synchronous, so IsHaveMac is set before QrcodeDataType and
                // OnNextRequest.
                Dispatcher.Invoke((Action)(() =>
                {
                    if (qrCode.Data != null)
                    {
                        SetFlowResource("IsHaveMac", qrCode.Data.IsHaveMac);
                    }

                }), new object[] { });

                SetFlowResource("QrcodeDataType", (int)RouteDataType.微信回传通知);
                OnNextRequest();
            }
            catch (Exception err)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.QuickPrescriptionHomeControl  ScanQrcodeCallBack", err);
                ShowGetDoctorPrompt("获取微信用户信息失败！");
                return;
            }

        }

        /// <summary>
        /// Every failure prompt also sends the flow back to the home step.
        /// </summary>
        private void ShowGetDoctorPrompt(string promptStr)
        {
            PromptWindow2.Instance.SetPromptText(promptStr, true, "确定", null);
            OnGoHomeRequest();

        }

        public override void InitResource()
        {

            // 设置二维码的key
            qrCode.Key = GetQrcodeKey();

            // 显示二维码
            showQrCode();

            // 初始化的时候，清空用户信息
            UserInfoDmn.Instance.Clear();

        }

        /// <summary>
        /// 获取二维码key
        /// </summary>
        /// <returns></returns>
        QrcodeKey GetQrcodeKey()
        {
            return QrcodeKey.QuickPrescription;
        }

        /// <summary>
        /// 显示二维码
        /// </summary>
        private void showQrCode()
        {

            IsWait = false;
            this.qrCode.Width = QrCodeDmn.Instance.GetQrCodeControlWidth(200);
            this.qrCode.Height = 200;
            // Setting it false first makes setting true a real change even when the code is
            // already showing, so the control shows the code again.
            qrCode.IsShow = false;
            qrCode.IsShow = true;
        }


        public override void ClearResource()
        {
            qrCode.IsShow = false;
        }

        public override void TimeNotifyEvent(int iTime)
        {
        }

        /// <summary>
        /// 用户手动点击刷新二维码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PelveNo.Instance.WriteLog("快速处方，用户点击手动重试按钮！");

            // 间隔大于3s才允许触发
            if (DateTime.Now.Subtract(lastClickTime).TotalSeconds > maxValidTime)
            {
                lastClickTime = DateTime.Now;
                showQrCode();
            }
            else
            {
                PelveNo.Instance.WriteLog($"快速处方，用户点击手动重试按钮过于频繁，未超过{maxValidTime}秒间隔，不处理。");
            }
        }

    }
}
