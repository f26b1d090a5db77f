/*
 * Drives payment of a store's outstanding fee. On load it shows the owed amount taken from the
 * shared store ERP info. Choosing a payment type requests a payment QR code on a background task,
 * starts a five-minute countdown and opens a WebSocket that waits for the payment callback.
 * GetPayInfo records the server order id in OrderId, and the callback handler reads it to ignore
 * notices for other orders. A successful notice sets IsPay and refreshes the monthly bill; the
 * one-second timer tick then sees IsPay, stops and reports success. Outcomes are broadcast through
 * the messenger under the "ERPGetQrcode" and "ERPPayStatus" tokens.
 */
using SyreTia.Log;
using DradaRio.Store;
using LORVETRO.Trade.ERP.Entries.RequestEntry;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.ViewMode.DrugstoreCenter;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace LORVETRO.UI.View.ViewMode
{
    public class ReminderOfArrearsViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the WebSocket callback when payment succeeds; the next timer tick reads it,
        /// resets it and reports success.
        /// </summary>
        public bool IsPay =false;
        /// <summary>
        /// True once a QR code has been issued and the socket is listening; when the countdown
        /// expires it selects PayTimeOut rather than timeout.
        /// </summary>
        public bool IsInPay = false;
        /// <summary>
        /// Order id of the most recent pay request, filled by GetPayInfo and reset on load;
        /// callbacks for any other id are ignored.
        /// </summary>
        string OrderId = "";
        /// <summary>
        /// Default value shown for the phone number on the page.
        /// </summary>
        private string phoneNumber = "4000000000";
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; RaisePropertyChanged(() => PhoneNumber); }
        }
        //上次选择支付方式的时间（2s内不重复处理）
        DateTime lastRefreshTime;
        public DispatcherTimer countTimer;
        /// <summary>
        /// Seconds left to pay; it starts at 60 but is set to 300 when a QR code is obtained.
        /// </summary>
        public int countDownNumber = 60;
        public DispatcherTimer CountTimer
        {
            get
            {
                // Lazily creates the timer, so the constructor's first access builds it.
                if (countTimer == null)
                {
                    countTimer = new DispatcherTimer();
                }
                return countTimer;
            }
        }

        /// <summary>
        /// 支付时间
        /// </summary>
        public int CountDownNumber
        {
            get { return countDownNumber; }
            // The formatted text depends on the number, so both properties are notified together.
            set { countDownNumber = value; RaisePropertyChanged(() => CountDownNumber); RaisePropertyChanged(() => CountDownNumberStr); }
        }

        public string CountDownNumberStr
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // Minutes and seconds, each zero-padded to two digits: 125 gives 2 and 5, which
                // produces "02:05"; 600 gives "10:00".
                int people = CountDownNumber / 60;
                int second = CountDownNumber % 60;
                if (people <= 9)
                {
                    sb.Append('0');
                }
                sb.Append(people);
                sb.Append(':');
                if (second <= 9)
                {
                    sb.Append('0');
                }
                sb.Append(second);
                return sb.ToString();
            }
        }

        /// <summary>
        /// 二维码路径
        /// </summary>
        private System.Windows.Media.ImageSource qrCodeUrl;
        public System.Windows.Media.ImageSource QrCodeUrl
        {
            get { return qrCodeUrl; }
            set { qrCodeUrl = value; RaisePropertyChanged(() => QrCodeUrl); }
        }

        /// <summary>
        /// 费用 分
        /// </summary>
        private double totalPrice = 0;
        public double TotalPrice
        {
            get
            {
                // The stored value is in fen and the getter returns yuan: 12345 is shown as
                // 123.45, and zero or a negative amount is shown as 0.
                if (totalPrice <= 0)
                    return 0;
                else
                    return totalPrice / 100;
            }
            // The setter stores the raw value without dividing, and the pay request later sends it
            // truncated to a long.
            set { totalPrice = value; RaisePropertyChanged(() => TotalPrice); }
        }

        /// <summary>
        /// 门店名称
        /// </summary>
        private string storeName;
        public string StoreName
        {
            get { return storeName; }
            set { storeName = value; RaisePropertyChanged(() => StoreName); }
        }

        /// <summary>
        /// 门店地址
        /// </summary>
        private string storeAddr;
        public string StoreAddr
        {
            get { return storeAddr; }
            set { storeAddr = value; RaisePropertyChanged(() => StoreAddr); }
        }

        private int payType = -1;//1 支付宝 2 微信
        public int PayType
        {
            get { return payType; }
            set
            {
                payType = value;
                RaisePropertyChanged(() => PayType);
            }
        }

        public string PayTypeString { get; set; }

        /// <summary>
        /// 页面初始化
        /// </summary>
        public RelayCommand<string> LoadCMD { get; private set; }
        /// <summary>
        /// 选择支付方式
        /// </summary>
        public RelayCommand<string> SelectPayTypeCMD { get; private set; }

        public ReminderOfArrearsViewModel()
        {
            LoadCMD = new RelayCommand<string>(OnLoad);
            SelectPayTypeCMD = new RelayCommand<string>(OnSelectedPayType);
            // One tick per second; each tick decrements the countdown before checking for payment
            // or expiry.
            CountTimer.Interval = TimeSpan.FromSeconds(1);
            CountTimer.Tick += (s, ex) =>
            {
                CountDownNumber--;
                // Payment is reported from the timer tick rather than from the socket thread, so
                // success is published on the dispatcher's thread.
                if (IsPay == true)//成功
                {
                    IsPay = false;
                    CountTimer?.Stop();
                    // Closing the receive socket stops further payment callbacks for this order.
                    Trade.ReciveSerImp.HttpWebRevImp.Instance.Close();
                    Messenger.Default.Send(ERPPayStatusEnum.success, "ERPPayStatus");
                }
                // At zero the countdown stops; whether a QR code had been issued decides which
                // timeout status is sent.
                if (CountDownNumber <= 0)//倒计时结束时间
                {
                    CountTimer?.Stop();
                    Trade.ReciveSerImp.HttpWebRevImp.Instance.Close();
                    if (IsInPay == true)
                    {
                        Messenger.Default.Send(ERPPayStatusEnum.PayTimeOut, "ERPPayStatus");
                    }
                    else
                    {
                        Messenger.Default.Send(ERPPayStatusEnum.timeout, "ERPPayStatus");
                    }
                }
            };
        }

        /// <summary>
        /// Resets the state of any earlier attempt so that an old order id or flag cannot complete
        /// a new visit.
        /// </summary>
        void OnLoad(string str)
        {
            IsPay = false;
            IsInPay = false;
            OrderId = "";
            //定时器开启时，先关闭
            if (CountTimer.IsEnabled)
            {
                countTimer.Stop();
            }
            // When no store ERP info is loaded, the earlier TotalPrice is kept.
            if (DradaRio.Store.StoreInfoDmn.Instance.storeERPInfo != null)
            {
                TotalPrice = StoreInfoDmn.Instance.storeERPInfo.OweAmount;//费用回显
            }
        }

        /// <summary>
        /// Type "A01" maps to PayType 1 and "W01" to PayType 2; any other string leaves PayType
        /// unchanged, but it is still sent as the request type.
        /// </summary>
        void OnSelectedPayType(string type)
        {
            DateTime nowDatetime = DateTime.Now;
            // Selections less than two seconds apart are dropped: a click at 10:00:00 followed by
            // one at 10:00:01.5 sends only one request.
            if ((nowDatetime - lastRefreshTime).TotalSeconds < 2)
            {
                //防止在点击过程中修改时间
                if ((nowDatetime - lastRefreshTime).TotalSeconds < 0)
                {
                    // A negative gap means the clock went backwards; resetting the stamp keeps the
                    // guard from blocking until the clock catches up again.
                    lastRefreshTime = nowDatetime;
                }
                return;
            }

            lastRefreshTime = nowDatetime;
            if (type == "A01")
            {
                PayType = 1;
            }
            else if (type == "W01")
            {
                PayType = 2;
            }

            // The service call and socket setup run off the UI thread so that the page stays
            // responsive.
            Task.Factory.StartNew(() =>
            {
                int result = -1;
                ERPPackgePayRequest req = new ERPPackgePayRequest();
                req.type = type ;
                req.Amount = (long)totalPrice;
                req.monthlyType = DradaRio.Store.StoreInfoDmn.Instance.storeERPInfo?.MonthlyType;
                // An unexpected monthly type is only logged; the request is still sent.
                if (req?.monthlyType != "1" && req?.monthlyType != "2")
                {
                    PelveNo.Instance.WriteLog("ReminderOfArrearsViewModel OnSelectedPayType getPackgePay erpInfo.MonthlyType=" + req?.monthlyType, PelveNoTypeEnum.File);
                }
                ERPPackgePayRSP payInfoRsp = new ERPPackgePayRSP();
                result = GetPayInfo(req, ref payInfoRsp);
                // Defaults to the failure message, which is what gets sent unless the success path
                // below returns early.
                var content = new GetQrcodeResultMessenge { messenge = "获取支付二维码失败！" };
                try
                {
                    if (result == 0)
                    {
                        
                        if (!string.IsNullOrEmpty(payInfoRsp?.url))
                        {
                            // The QR image is built on the UI thread because it is a bindable
                            // image source.
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                QrCodeUrl = SyreTia.Utility.QrcodeHelper.CreateQrCode(payInfoRsp?.url, 200, 200);
                            });
                            CountDownNumber = 300;
                            CountTimer?.Start();
                            content.status = ERPGetQrcodeResultEnum.Success;

                            // The handler receives '|'-separated text in which field 1 is the
                            // order id and field 2 is the result code, with "0000" meaning
                            // success.
                            Trade.ReciveSerImp.HttpWebRevImp.Instance.ConnectWs(new EventHandler<WebSocketSharp.MessageEventArgs>((s, ea) =>
                            {
                                try
                                {
                                    PelveNo.Instance.WriteLog("ERP接受到微信扫码回调", PelveNoTypeEnum.File);
                                    string data = Encoding.UTF8.GetString(ea.RawData);
                                    PelveNo.Instance.WriteLog("ERP接受到微信扫码回调通知 data=" + data, PelveNoTypeEnum.File);
                                    if (data != null)
                                    {
                                        var datas = data.Split('|');
                                        if (datas[1] == OrderId)//推送的订单号与创建的订单号一致
                                        {
                                            if (datas[2] == "0000")//成功
                                            {
                                                PelveNo.Instance.WriteLog("ERP接受到微信扫码回调 支付成功", PelveNoTypeEnum.File);
                                                IsPay = true;
                                                IsInPay = false;
                                                var resultSet = -1;
                                                // Tries up to three times to refresh the bill,
                                                // stopping once a call returns 0 or more; it waits
                                                // one second after every call, including the
                                                // successful one.
                                                for (int i = 3; i > 0; i--)
                                                {
                                                    if(resultSet >= 0)
                                                        break;
                                                    resultSet = GetRemoteStoreERPConfig();
                                                    Thread.Sleep(1000);
                                                }
                                            }
                                            else
                                            {
                                                // A failure code is reported at once, while the
                                                // countdown and socket keep running.
                                                Messenger.Default.Send(ERPPayStatusEnum.failure, "ERPPayStatus");
                                            }
                                        }

                                    }
                                }
                                catch (Exception ex)
                                {
                                    PelveNo.Instance.WriteLog("ERP接受到微信扫码回调数据异常：" + ex.Message, PelveNoTypeEnum.File);
                                }
                            }), null, false);
                            // The success message is sent here and the return skips the generic
                            // send at the end of the task.
                            Messenger.Default.Send(content, "ERPGetQrcode");
                            IsInPay = true;
                            return;
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("ERP2,ReminderOfArrearsViewModel QrcodeUrl == null", PelveNoTypeEnum.File);
                        }
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("ERP2 ,ReminderOfArrearsViewModel getPayInfo,result != 0", PelveNoTypeEnum.File);
                    }

                    
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog(ex.Message, PelveNoTypeEnum.File);
                    // Any exception in this block stops the countdown and reports the status as
                    // other.
                    CountTimer?.Stop();
                    content.status = ERPGetQrcodeResultEnum.other;
                }

                // Reached on every non-success path, with the default failure message.
                Messenger.Default.Send(content, "ERPGetQrcode");
            });
        }


        /// <summary>
        /// 费用支付获取二维码
        /// </summary>
        /// <param name="req"></param>
        /// <param name="transactionRSP"></param>
        /// <returns></returns>
        public int GetPayInfo(ERPPackgePayRequest req, ref ERPPackgePayRSP transactionRSP)
        {
            // Returns the server's returnCode, -102 when the response is null, and -101 when the
            // call throws.
            ITradeInterface proxy = APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

            ERPResult<ERPPackgePayRSP> rsp = new ERPResult<ERPPackgePayRSP>();
            try
            {
                proxy.ExcTrade("ERPService", "getPackgePay", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.data != null)
                    {
                        // Only when data is present are the caller's response, OrderId and the
                        // store name and address replaced.
                        transactionRSP = rsp.data;
                        OrderId = transactionRSP.order_id;
                        StoreAddr = rsp.data.address;
                        StoreName = rsp.data.storeName;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("ERP2,ReminderOfArrearsViewModel getPayInfo,rsp.data==null", PelveNoTypeEnum.File);
                    }
                    // The server code can be 0 while data is null; the caller then finds no url
                    // and logs that the QR url is missing.
                    return rsp.returnCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("ERP2,ReminderOfArrearsViewModel getPayInfo,rsp==null", PelveNoTypeEnum.File);
                    return -102;
                }

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ERP2,ReminderOfArrearsViewModel getPayInfo, Exception=" + ex.Message, PelveNoTypeEnum.File);
                return -101;
            }
        }


        /// <summary>
        /// 刷新门店欠费信息
        /// </summary>
        public int GetRemoteStoreERPConfig()
        {
                    PelveNo.Instance.WriteLog("ERP接受到微信扫码回调 支付成功后调用getMonthlyBill接口 ", PelveNoTypeEnum.File);
                    // Cleared before the call so that readers see stale bill data as not refreshed
                    // until the update below succeeds.
                    StoreInfoDmn.Instance.storeERPInfo.IsGetMonthlyBillDataSuccess = false;
                    int result = -1;
                    try
                    {
                        ITradeInterface proxy = APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                        ERPRequestBase req = new ERPRequestBase();
                        ERPResult<ERPMonthlyBillRSP> rsp = new ERPResult<ERPMonthlyBillRSP>();
                        // The result returned is ExcTrade's own return value, not rsp.returnCode,
                        // and it stays -1 if the call throws.
                        result = proxy.ExcTrade("ERPService", "getMonthlyBill", req, ref rsp);
                        if (rsp != null)
                        {
                            if (rsp.returnCode == 0 && rsp.data != null)
                            {
                        StoreInfoDmn.Instance.storeERPInfo.owePrompt = rsp.data.owePrompt;
                        StoreInfoDmn.Instance.storeERPInfo.oweUse = rsp.data.oweUse;
                        double oweAmount = 0;
                                // A missing or unparsable amount is stored as 0, which TotalPrice
                                // then shows as nothing owed.
                                if (rsp.data.oweAmount != null)
                                    double.TryParse(rsp.data.oweAmount.Trim(), out oweAmount);
                        StoreInfoDmn.Instance.storeERPInfo.OweAmount = oweAmount;
                        StoreInfoDmn.Instance.storeERPInfo.PromptInfo = rsp.data.promptInfo;
                        StoreInfoDmn.Instance.storeERPInfo.IsGetMonthlyBillDataSuccess = true;
                            }
                            else
                            {
                                PelveNo.Instance.WriteLog(string.Format("ReminderOfArrearsViewModel GetRemoteStoreERPConfig getStoreCost (returnCode={0})!=0  || data=null", rsp.returnCode), PelveNoTypeEnum.File);
                            }
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("ReminderOfArrearsViewModel GetRemoteStoreERPConfig getStoreCost rsp==null", PelveNoTypeEnum.File);
                        }
                    }
                    catch (Exception ex)
                    {
                        PelveNo.Instance.WriteLog("ReminderOfArrearsViewModel GetRemoteStoreERPConfig getStoreCost ", ex, PelveNoTypeEnum.File);
                    }
                    return result;
        }
    }
}
