/*
 * Runs the step of the purchase flow that shows a QR code for the current prescription task.
 * InitResource initialises the prescription view and calls ShowQrcode. ShowQrcode first calls
 * GetPhone, which asks APPMWebService for the phone number tied to the task id. Only when that
 * succeeds does ShowQrcode build a URL from the cached QR base URL, the task id and the chain id,
 * and render it as a QR code with a WeChat icon. On any failure it reports an error, sends a
 * "GetUrl" message and shows a button that retries the same path.
 */
using SyreTia.Log;
using DradaRio.Business;
using DradaRio.Prescription;
using DradaRio.User;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries;
using RequestEntry = LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using ResponseEntry = LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using GalaSoft.MvvmLight.Messaging;
using JalriNix.Common;
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JalriNix.Home
{
    /// <summary>
    /// 购药流程
    /// </summary>
    public partial class BuyDrugControl : LORVETRO.UI.StepNode.StepNodeBase
    {
        string phone;
        /// <summary>
        /// Static, so every instance shares it. It keeps the last non-empty QR base URL, and a
        /// later empty value from the business domain falls back to this cached one.
        /// </summary>
        public static string _QrcodeUrl;
        /// <summary>
        /// 构造购药流程
        /// </summary>
        public BuyDrugControl()
        {
            InitializeComponent();

            // Sets the right column from the primary screen width. At 1366 px or wider it is 508
            // wide; for example, at 1280 px it is 404.
            if (SystemParameters.PrimaryScreenWidth >= 1366)
            {
                RightColunm.Width = new GridLength(508);
            }
            else
            {
                RightColunm.Width = new GridLength(404);
            }
        }

        /// <summary>
        /// 完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Finishing the purchase simply asks the step host to move to the next step.
            this.OnNextRequest();
        }

        #region StepNodeBase overrides
        public override void InitResource()
        {
            // The prescription view is initialised before the QR code, so it is ready whether or
            // not the code can be built.
            prescription.PageInit();

            ShowQrcode();
        }

        private void ShowQrcode()
        {
            BitmapSource img = null;
            // A fresh URL from the business domain replaces the cached one. If it is empty, the
            // cached value from an earlier call is used.
            if (!String.IsNullOrEmpty(CalreTorGuoBinBusinessDmn.Instance.QrcodeUrl))
            {
                _QrcodeUrl = CalreTorGuoBinBusinessDmn.Instance.QrcodeUrl;
            }
            if (!String.IsNullOrEmpty(_QrcodeUrl))
            {
                if (!String.IsNullOrEmpty(PrescriptionData.Instance.TaskId))
                {
                    try
                    {
                        // The code is shown only after the phone lookup succeeds. A false result
                        // falls through to the shared failure handling below.
                        if (GetPhone())
                        {
                            // For task id "123" the URL becomes the base URL followed by
                            // "?presid=123&type=" and the chain id.
                            string str = _QrcodeUrl + "?presid=" + PrescriptionData.Instance.TaskId + "&type=" + RequestCachData.Instance.chainId;
                            // The icon is loaded from the application's resource pack. Both the
                            // stream and the image are disposed once the code bitmap has been
                            // made.
                            using (var iconStream = Application.GetResourceStream(new Uri("/Home/Image/wechat.png", UriKind.Relative)).Stream)
                            using (var icon = System.Drawing.Image.FromStream(iconStream))
                            {
                                img = JalriNix.Common.QrcodeHelper.CreateIconQrcode(str, icon, 126, 126);
                            }
                            qrCode.Source = img;
                            getQrcodeBtn.Visibility = Visibility.Hidden;
                            // Returning here skips the failure block, so the error prompt and
                            // retry button appear only when no code was shown.
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        PelveNo.Instance.WriteLog("BuyDrugControl ShowQrcode ", e);
                    }
                }
                // Reached after an empty task id, a failed phone lookup or an exception. It always
                // logs this same text.
                PelveNo.Instance.WriteLog("BuyDrugControl ShowQrcode string.IsNullOrEmpty(PrescriptionData.Instance.TaskId)");
            }
            else
                PelveNo.Instance.WriteLog("BuyDrugControl ShowQrcode string.IsNullOrEmpty(_QrcodeUrl)");
            // Shared failure path: it sends a modal error, a "GetUrl" message with null, and shows
            // the retry button.
            Messenger.Default.Send<string>("获取二维码失败!", "ShowModalErrorPrompt");
            Messenger.Default.Send<string>(null, "GetUrl");
            getQrcodeBtn.Visibility = Visibility.Visible;
        }

        private void StepNodeBase_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 获取残留手机号
        /// </summary>
        /// <returns></returns>
        private bool GetPhone()
        {
            // Gets the trade service from the IoC factory. Only a successful call stores the
            // result in the phone field.
            ITradeInterface tdf = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            RequestEntry.GetPhoneByBusinessIdParam param = new RequestEntry.GetPhoneByBusinessIdParam();

            if (!String.IsNullOrEmpty(PrescriptionData.Instance.TaskId))
            {
                long res;
                // The task id must parse as a long, because the request's businessId is numeric.
                // Text such as "A12" fails here and is only logged.
                if (long.TryParse(PrescriptionData.Instance.TaskId, out res))
                {
                    param.businessId = res;
                    ResponseEntry.Result<string> rt = new ResponseEntry.Result<string>();
                    // It starts at -1000, so a call that leaves the result untouched does not look
                    // like success, which needs code 0.
                    rt.resultCode = -1000;
                    try
                    {
                        tdf.ExcTrade<RequestEntry.GetPhoneByBusinessIdParam, ResponseEntry.Result<string>>("APPMWebService", "GetPhoneByBusinessId", param, ref rt);
                        if (rt != null)
                        {
                            if (rt.resultCode == 0)
                            {
                                if (!String.IsNullOrEmpty(rt.result))
                                {
                                    phone = rt.result;
                                    // Success needs a non-null response, resultCode 0 and a
                                    // non-empty phone string. Each other case logs its own reason
                                    // and returns false.
                                    return true;
                                }
                                else
                                {
                                    PelveNo.Instance.WriteLog("BuyDrugControl GetPhone() string.IsNullOrEmpty(rsp.result)");
                                }
                            }
                            else
                            {
                                PelveNo.Instance.WriteLog(string.Format("BuyDrugControl GetPhone()  rsp.resultCode={0}", rt.resultCode));
                            }
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("BuyDrugControl GetPhone()  rsp==null");
                        }
                    }
                    catch (Exception ex)
                    {
                        PelveNo.Instance.WriteLog("BuyDrugControl GetPhone() ", ex);
                    }
                }
                else
                    PelveNo.Instance.WriteLog("BuyDrugControl GetPhone() long.TryParse==false");
            }
            else
                PelveNo.Instance.WriteLog("BuyDrugControl GetPhone() Taskid==null");
            return false;
        }
        #endregion

        private void getQrcodeBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowQrcode();
        }
    }
}
