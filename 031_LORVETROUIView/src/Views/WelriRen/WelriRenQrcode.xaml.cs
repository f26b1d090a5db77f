/*
 * Runs one flow step that shows a QR code, waits for a scan callback and moves the flow on when
 * the scan reports success. InitResource resets the shared IsScaned flag and shows the code, and
 * ClearResource hides it. Scan results arrive as JSON in qrCode_ScanQrcodeCallBack, which either
 * sets flow resources and requests the next step, or shows a prompt and returns home.
 */
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using LORVETRO.UI.StepNode;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LORVETRO.UI.View.Views.WelriRen
{
    public partial class WelriRenQrcode : StepNodeBase
    {
        /// <summary>
        /// Set by the first successful scan and cleared by showQrCode, so later successful scans
        /// are ignored until the code is shown again.
        /// </summary>
        private bool IsWait;
        public WelriRenQrcode()
        {
            InitializeComponent();
        }
        public override void InitResource()
        {
            base.InitResource();
            DradaRio.User.UserInfoDmn.Instance.IsScaned = false;
            showQrCode();
        }
        public override void ClearResource()
        {
            base.ClearResource();
            this.qrCode.IsShow = false;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            showQrCode();
        }

        private void QrCode_ErrCallBack(object sender, RoutedEventArgs e)
        {
            // Codes "1" and "2" both show the retry button and "0" hides it. Any other or missing
            // value leaves it unchanged.
            string callbackResult = (e as LORVETRO.UI.View.Views.Home.Control.ErrCallBackRoutedEventArgs)?.data as string;

            if (callbackResult == "1")
            {
                retryBtn.Visibility = Visibility.Visible;
            }
            else if (callbackResult == "2")
            {
                retryBtn.Visibility = Visibility.Visible;
            }
            else if (callbackResult == "0")
            {
                retryBtn.Visibility = Visibility.Hidden;
            }
        }
        private void qrCode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                // If e is another event type the cast throws, and the catch treats that like a
                // failed lookup.
                var callbackResult = JsonDeal.JsonToObject<DradaRio.WeChatCallBackData<DradaRio.QuickPrescriptionData<PcDrug>>>(((Home.Control.ScanQrcodeCallBackRoutedEventArgs)e)?.data?.rawData);
                if (callbackResult == null)
                {
                    ShowGetDoctorPrompt("获取微信用户信息失败！");
                }
                else
                {
                    // Type 0 with code 0 is the only path forward. Type 0 with another code fails
                    // and goes home, while other types are only logged and the step keeps waiting.
                    if (callbackResult.type == 0)
                    {
                        if (callbackResult.code == 0)
                        {
                            if (IsWait)
                            {
                                return;
                            }
                            IsWait = true;

                            // All four flow resources are set before OnNextRequest, on the UI
                            // dispatcher, so they are in place when the flow advances.
                            DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal,
                                new Action(() =>
                                {
                                    base.SetFlowResource("IsHaveMac", true);
                                    base.SetFlowResource("QrcodeDataType", 7);
                                    base.SetFlowResource("IsWelriRenBusiness", true);
                                    base.SetFlowResource("YiBaoDoctorPlatform", 1);
                                    OnNextRequest();
                                }));
                        }
                        else
                        {
                            ShowGetDoctorPrompt("获取微信用户信息失败！");
                        }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog($"WelriRenQrcode  ScanQrcodeCallBack data.type={callbackResult?.type}", PelveNoTypeEnum.Debug);
                    }
                }
            }
            catch(Exception exception)
            {
                PelveNo.Instance.WriteLog($"WelriRenQrcode  ScanQrcodeCallBack", exception, PelveNoTypeEnum.Debug);
                ShowGetDoctorPrompt("获取微信用户信息失败！");
            }

        }

        private void ShowGetDoctorPrompt(string promptStr)
        {
            // Every failure path ends here: the message is shown with a single confirm button and
            // the flow returns home.
            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow4.Instance.SetPromptText(promptStr,true,"确定",null,null,null);
            OnGoHomeRequest();
        }

        /// <summary>
        /// 显示医保二维码
        /// </summary>
        private void showQrCode()
        {
            this.retryBtn.Visibility = Visibility.Hidden;
            IsWait = false;
            // The height is fixed at 174, and QrCodeDmn works out the width for that height.
            qrCode.Width = QrCodeDmn.Instance.GetQrCodeControlWidth(174);
            qrCode.Height = 174;
            // Setting false before true makes IsShow change even when it was already true, so a
            // retry re-triggers the display.
            qrCode.IsShow = false;
            qrCode.IsShow = true;
        }

    }
}
