/*
 * Entry screen of chronic-disease re-diagnosis, which waits for a QR scan before moving the flow
 * on. InitResource clears the user data and shows one of two QR controls, chosen by the store's
 * real-name registration type. Real-name scans come in two stages: a type 0 callback opens a
 * waiting window and sets IsWait, and a later type 1 callback advances only if IsWait was set. The
 * product QR control advances on any successful scan. Failures, cancellation and timeout all
 * return home.
 */
using SyreTia.Log;
using DradaRio;
using DradaRio.Store;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using LORVETRO.UI.View.Views.Home.Control;
using System;
using System.Windows;

namespace LORVETRO.UI.View.Views.ChronicDiseasesReDiagnosis
{
    /// <summary>
    /// HomeControl.xaml 的交互逻辑
    /// </summary>
    public partial class HomeControl : StepNodeBase
    {
        public HomeControl()
        {
            InitializeComponent();
        }
        //是否是等待微信返回
        private bool IsWait = false;

        /// <summary>
        /// 初始化资源
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();
            DradaRio.User.UserInfoDmn.Instance.Clear();
            IsWait = false;
            var type = StoreInfoDmn.Instance.RealNameRegisterType;
            // Store registration types 1 and 3 use the real-name QR control; every other value
            // uses the product QR control. Exactly one control is shown at a time.
            if (type == 1 || type == 3)
            {
                qrcode11.IsShow = false;
                realNameQrcode.IsShow = true;
            }
            else
            {
                qrcode11.IsShow = true;
                realNameQrcode.IsShow = false;
            }
        }

        /// <summary>
        /// 清理资源
        /// </summary>
        public override void ClearResource()
        {
            base.ClearResource();
            waitWindow?.Close();
            // Stops the HTTP receiver and hides both QR controls, so the step stays inactive after
            // it is left.
            Trade.ReciveSerImp.HttpWebRevImp.Instance.Close();
            qrcode11.IsShow = false;
            realNameQrcode.IsShow = false;
        }

        #region 实名制

        private PhoneRegistrationWaitWindow waitWindow;

        /// <summary>
        /// 实名制扫码获取数据回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void realNameQrcode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                // A handler wired to another kind of event args makes this cast throw; the
                // exception is logged and nothing else happens.
                WeChatCallBackData<object> data = ((ScanQrcodeCallBackRoutedEventArgs)e).data;
                if (data.type == 0)
                {
                    //是否取得微信扫码结果
                    if (data.code != 0)
                    {
                        OnGetWechatCallBackData();
                        return;
                    }

                    // A still-active waiting window from an earlier scan is closed before a new
                    // one replaces it. Cancelling the new window returns home.
                    if (waitWindow != null && waitWindow.IsActive)
                    {
                        waitWindow.Close();
                    }
                    waitWindow = new PhoneRegistrationWaitWindow();
                    waitWindow.CancleBtnClickCallBack += () => { OnGoHomeRequest(); return; };
                    waitWindow.Show();
                    IsWait = true;
                }
                else if (data.type == 1)
                {
                    //是否取得微信扫码结果
                    if (data.code != 0)
                    {
                        OnGetWechatCallBackData();
                        return;
                    }
                    // A successful stage-two result advances only after stage one has shown the
                    // waiting window.
                    if (IsWait)
                    {
                        OnNextRequest();
                    }
                    else
                    {
                        OnGoHomeRequest();
                    }
                }
                else
                {
                    // Callback types other than 0 and 1 are only logged, and the screen stays as
                    // it is.
                    PelveNo.Instance.WriteLog(string.Format("LORVETRO.UI.View.Views.ChronicDiseasesReDiagnosis HomeControl realNameQrcode_ScanQrcodeCallBack data.type=={0}", data.type));
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.ChronicDiseasesReDiagnosis HomeControl realNameQrcode_ScanQrcodeCallBack", ex);
            }
        }

        private void OnGetWechatCallBackData()
        {
            // Home is requested first and the error prompt is shown afterwards, so the prompt
            // appears over the home screen.
            OnGoHomeRequest();
            PromptWindow2.Instance.SetPromptText("获取微信用户信息失败！", true, "确定");
        }
        #endregion

        #region 商品二维码

        /// <summary>
        /// 商品二维码扫码获取数据成功
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void qrcode_ScanQrcodeCallBack(object sender, RoutedEventArgs e)
        {
            try
            {
                WeChatCallBackData<object> data = ((ScanQrcodeCallBackRoutedEventArgs)e).data;
                //是否取得微信扫码结果  
                if (data.code == 0)
                {
                    OnNextRequest();
                }
                else
                {
                    OnGoHomeRequest();
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("LORVETRO.UI.View.Views.ChronicDiseasesReDiagnosis HomeControl qrcode_ScanQrcodeCallBack", ex);
            }
        }

        /// <summary>
        /// 二维码超时回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void qrcode_TimeOut(object sender, RoutedEventArgs e)
        {
            OnGoHomeRequest();
        }
        #endregion
    }
}
