/*
 * Drives a QR-code payment screen. The user picks a number of months, and a pay type request
 * fetches payment info through the trade service. The returned url is drawn as a QR code, and a
 * websocket callback reports the payment result. A one-second DispatcherTimer counts down the
 * visible time and turns shared flags into status messages: OrderId links GetPayInfo to the
 * callback, IsPay hands a success to the next tick, and IsInPay decides which timeout is reported.
 * Results go out on the Messenger tokens "ERPGetQrcode" and "ERPPayStatus".
 */
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.Trade;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.Trade.ERP.Entries.RequestEntry;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.ReciveSerImp;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Media;
using System.Windows.Threading;

namespace LORVETRO.UI.View.ViewMode.DrugstoreCenter
{
    public class ERPPayVM : ViewModelBase
    {
        #region Property
        private string storeName;
        public string StoreName
        {
            get { return storeName; }
            set
            {
                storeName = value;
                RaisePropertyChanged(() => this.StoreName);
            }
        }

        private string storeAddr;
        public string StoreAddr
        {
            get { return storeAddr; }
            set
            {
                storeAddr = value;
                RaisePropertyChanged(() => this.StoreAddr);
            }
        }

        /// <summary>
        /// Read straight from the RequestCachData singleton on each get; it never raises
        /// PropertyChanged.
        /// </summary>
        public string StoreId
        {
            get { return RequestCachData.Instance.storeID; }
        }

        private double unitPrice = 0;

        public double UnitPrice
        {
            get { return unitPrice; }
            set { unitPrice = value; RaisePropertyChanged(() => this.UnitPrice); }
        }

        private int number = 1;

        public int Number
        {
            get { return number; }
            set
            {
                // TotalPrice depends on number, so it is raised here as well.
                number = value;
                RaisePropertyChanged(() => this.Number);
                RaisePropertyChanged(() => this.TotalPrice);
            }
        }

        /// <summary>
        /// Computed on each read; for example, a unit price of 30.0 and Number 3 give 90.0.
        /// </summary>
        public double TotalPrice
        {
            get
            {
                return unitPrice * number;
            }
        }

        private ObservableCollection<ERPMonthsItem> periodTimes;
        public ObservableCollection<ERPMonthsItem> PeriodTimes
        {
            get
            {
                // Created lazily so bindings never receive null, even before LoadCMD fills the
                // list.
                if (periodTimes == null)
                {
                    periodTimes = new ObservableCollection<ERPMonthsItem>();
                }
                return periodTimes;
            }
            set { periodTimes = value; RaisePropertyChanged(() => this.PeriodTimes); }
        }

        private string timeStr = "个月";

        public string TimeStr
        {
            get { return timeStr; }
            set { timeStr = value; RaisePropertyChanged(() => this.TimeStr); }
        }

        private ImageSource qrCodeUrl;
        public ImageSource QrCodeUrl
        {
            get
            {
                return qrCodeUrl;
            }
            set
            {
                qrCodeUrl = value;
                RaisePropertyChanged(() => this.QrCodeUrl);
            }
        }

        /// <summary>
        /// The field and the lazy CountTimer property share one timer. The constructor touches
        /// CountTimer first, so the timer is created on the constructing thread and ticks on that
        /// thread's dispatcher.
        /// </summary>
        public DispatcherTimer countTimer;

        public DispatcherTimer CountTimer
        {
            get
            {
                if (countTimer == null)
                {
                    countTimer = new DispatcherTimer();
                }
                return countTimer;
            }
        }

        /// <summary>
        /// Seconds left on screen. The setter also raises CountDownNumberStr so the mm:ss text
        /// follows.
        /// </summary>
        public int countDownNumber = 60;
        /// <summary>
        /// 计时器倒数的秒数
        /// </summary>
        public int CountDownNumber
        {
            get { return countDownNumber; }
            set
            {
                countDownNumber = value;
                RaisePropertyChanged(() => this.CountDownNumber);
                RaisePropertyChanged(() => this.CountDownNumberStr);
            }
        }

        public string CountDownNumberStr
        {
            get
            {
                // Formats as zero-padded minutes and seconds: 300 gives "05:00", 75 gives "01:15",
                // and minutes above 99 print more digits.
                StringBuilder sb = new StringBuilder();

                int minute = CountDownNumber / 60;
                int second = CountDownNumber % 60;
                if (minute <= 9)
                {
                    sb.Append('0');
                }
                sb.Append(minute);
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
        /// Set by the websocket callback when payment succeeds, and cleared by the next timer tick.
        /// </summary>
        public bool IsPay = false;

        /// <summary>
        /// True from the moment a QR code is shown until a success callback. It is read when the
        /// countdown ends to choose PayTimeOut over timeout.
        /// </summary>
        public bool IsInPay = false;

        private string phoneNumber = "4000000000";

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; RaisePropertyChanged(() => this.PhoneNumber); }
        }
        #endregion

        #region Relay Command

        /// <summary>
        /// Order id from the last GetPayInfo that returned data. Callbacks whose second field
        /// differs from it are ignored.
        /// </summary>
        private string OrderId = "";

        /// <summary>
        /// Time of the last accepted pay type request, used to drop repeats within one second.
        /// </summary>
        private DateTime lastRefreshTime = DateTime.Now;

        private RelayCommand<string> loadCMD;
        /// <summary>
        /// 页面加载的时候需要的执行的命令
        /// </summary>
        public RelayCommand<string> LoadCMD
        {
            get
            {
                // Rebuilds the five period choices (1, 3, 6, 9 and 12 months) with the first
                // selected, sets Number to 1, clears both pay flags and OrderId, then starts the
                // countdown.
                return loadCMD ?? (loadCMD = new RelayCommand<string>((model) =>
                {
                    ObservableCollection<ERPMonthsItem> erpMonthsItems = new ObservableCollection<ERPMonthsItem>();
                    erpMonthsItems.Add(new ERPMonthsItem() { months = 1, IsSelected = true });
                    erpMonthsItems.Add(new ERPMonthsItem() { months = 3, IsSelected = false });
                    erpMonthsItems.Add(new ERPMonthsItem() { months = 6, IsSelected = false });
                    erpMonthsItems.Add(new ERPMonthsItem() { months = 9, IsSelected = false });
                    erpMonthsItems.Add(new ERPMonthsItem() { months = 12, IsSelected = false });
                    PeriodTimes = erpMonthsItems;
                    Number = PeriodTimes[0].months;
                    IsPay = false;
                    IsInPay = false;
                    OrderId = "";
                    // A running timer is reset to 60 and stopped first, so Start counts from a
                    // full minute. A stopped timer keeps whatever CountDownNumber it had.
                    if (CountTimer.IsEnabled)
                    {
                        CountDownTimerStop();
                    }
                    CountTimer?.Start();
                }));
            }
        }

        private RelayCommand unLoadCMD;
        /// <summary>
        /// 页面卸载的时候需要执行的命令
        /// </summary>
        public RelayCommand UnLoadCMD
        {
            get
            {
                // Stops and resets the countdown, then closes the websocket opened for the payment
                // callback.
                return unLoadCMD ?? (unLoadCMD = new RelayCommand(() =>
                {
                    CountDownTimerStop();
                    HttpWebRevImp.Instance.Close();
                }));
            }
        }

        /// <summary>
        /// 停止计时器
        /// </summary>
        private void CountDownTimerStop()
        {
            // The count is reset before stopping, so the next Start counts down from 60 seconds.
            this.CountDownNumber = 60;
            this.CountTimer?.Stop();
        }

        private RelayCommand<int> selectCMD;
        /// <summary>
        /// 点击生成二维码的命令
        /// </summary>
        public RelayCommand<int> SelectCMD
        {
            get
            {
                // Sets Number to the chosen months, which also refreshes TotalPrice, marks only
                // the matching entry selected and restarts the visible count at 60. A value that
                // matches no entry deselects all of them, but Number still takes it.
                return selectCMD ?? (selectCMD = new RelayCommand<int>((timeNumber) =>
                {
                    CountDownNumber = 60;
                    Number = timeNumber;
                    if (PeriodTimes != null)
                    {
                        foreach (var item in PeriodTimes)
                        {
                            if (item.months == timeNumber)
                            {
                                item.IsSelected = true;
                            }
                            else
                            {
                                item.IsSelected = false;
                            }
                        }
                    }
                }));
            }
        }

        private RelayCommand<string> selectPayTypeCMD;
        /// <summary>
        /// 切换支付类型
        /// </summary>
        public RelayCommand<string> SelectPayTypeCMD
        {
            get
            {
                return selectPayTypeCMD ?? (selectPayTypeCMD = new RelayCommand<string>((payType) =>
                {
                    DateTime now = DateTime.Now;
                    // Requests less than one second after the last accepted one are dropped. If
                    // the clock moved backwards, the elapsed time is negative, so lastRefreshTime
                    // is resynced and the request is still dropped. Example: clicks at 10.0 s and
                    // 10.4 s send one request.
                    if ((now - lastRefreshTime).TotalSeconds < 1)
                    {
                        if ((now - lastRefreshTime).TotalSeconds < 0)
                        {
                            lastRefreshTime = now;
                        }
                        return;
                    }
                    lastRefreshTime = now;

                    CountDownNumber = 60;

                    // result starts at -1 and is overwritten by GetPayInfo. transactionRSP starts
                    // as an empty instance and is replaced only when the service returns data.
                    int result = -1;

                    ERPGetQrCodeRequest req = new ERPGetQrCodeRequest();

                    req.type = payType;

                    req.month = Number;

                    ERPGetPayInfoRSP transactionRSP = new ERPGetPayInfoRSP();

                    result = GetPayInfo(req, ref transactionRSP);
                    GetQrcodeResultMessenge messenge = new GetQrcodeResultMessenge();

                    // The message text is the server's reason when it has one, otherwise a fixed
                    // failure text. Its status stays other unless the success path sets it.
                    if (!string.IsNullOrEmpty(transactionRSP?.reason))
                    {
                        messenge.messenge = transactionRSP?.reason;
                    }
                    else
                    {
                        messenge.messenge = "获取支付二维码失败！";
                    }
                    try
                    {
                        if (result == 0)
                        {
                            // On success, a QR code is drawn with size arguments 200 and 200, the
                            // count is extended to 300 seconds ("05:00"), the websocket listener
                            // is opened, the message is sent, and only then is IsInPay set.
                            if (!string.IsNullOrEmpty(transactionRSP?.url))
                            {
                                QrCodeUrl = QrcodeHelper.CreateQrCode(transactionRSP?.url, 200, 200);
                                CountDownNumber = 300;
                                messenge.status = ERPGetQrcodeResultEnum.Success;
                                //启动websokcet监听,监听支付信息
                                HttpWebRevImp.Instance.ConnectWs((s, ea) =>
                                {
                                    try
                                    {
                                        PelveNo.Instance.WriteLog($"ERP接受到微信扫码回调", PelveNoTypeEnum.FlowLog);
                                        // The payload is read as UTF-8 text and split on '|'.
                                        // Field 1 must equal OrderId, and field 2 "0000" marks
                                        // success; any other value sends failure at once.
                                        var data = Encoding.UTF8.GetString(ea.RawData);
                                        PelveNo.Instance.WriteLog($"ERP接受到微信扫码回调通知 data={data}", PelveNoTypeEnum.FlowLog);
                                        if (data != null)
                                        {
                                            // A payload with fewer than three fields throws
                                            // IndexOutOfRangeException, which the catch below logs
                                            // and otherwise ignores.
                                            string[] ds = data.Split('|');
                                            if (ds[1] == OrderId)
                                            {
                                                if (ds[2] == "0000")
                                                {
                                                    // Only flags are set here; the timer tick reports
                                                    // success. Clearing IsInPay makes the later
                                                    // countdown end report timeout rather than
                                                    // PayTimeOut.
                                                    IsPay = true;
                                                    IsInPay = false;
                                                }
                                                else
                                                {
                                                    Messenger.Default.Send(ERPPayStatusEnum.failure, "ERPPayStatus");
                                                }
                                            }
                                        }

                                    }
                                    catch (Exception exx)
                                    {
                                        PelveNo.Instance.WriteLog($"ERP接受到微信扫码回调数据异常：{exx.Message}", PelveNoTypeEnum.FlowLog);
                                    }
                                }, null, false); //ERP的微信扫码回调，超时都使用下发倒计时的时间设置，但是使用的同一个websocket
                                Messenger.Default.Send(messenge, "ERPGetQrcode");
                                // Set after the message is sent, so a countdown that runs out from
                                // now on reports PayTimeOut.
                                IsInPay = true;
                            }
                            else
                            {
                                // The status stays other, while the text carries the server reason
                                // or the default failure text.
                                PelveNo.Instance.WriteLog("ERP,QrcodeUrl == null", PelveNoTypeEnum.FlowLog);
                                Messenger.Default.Send(messenge, "ERPGetQrcode");
                            }
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("ERP,getPayInfo,result != 0", PelveNoTypeEnum.FlowLog);
                            Messenger.Default.Send(messenge, "ERPGetQrcode");
                        }
                    }
                    catch (Exception ex)
                    {
                        PelveNo.Instance.WriteLog(ex.Message, PelveNoTypeEnum.FlowLog);
                        // Any exception while drawing the code or connecting is logged and
                        // reported with status other.
                        messenge.status = ERPGetQrcodeResultEnum.other;
                        Messenger.Default.Send(messenge, "ERPGetQrcode");
                    }
                }));
            }
        }
        #endregion

        public ERPPayVM()
        {
            // Each one-second tick lowers the count by one and turns a pending IsPay into a
            // success message with 15 seconds left. At zero or below, it stops the timer, closes
            // the websocket and sends PayTimeOut or timeout. Example: a success callback at 120
            // seconds gives 119, then 15 and a success message; 15 ticks later the count reaches 0
            // and, with IsInPay already false, timeout is sent.
            this.CountTimer.Interval = TimeSpan.FromSeconds(1);
            this.CountTimer.Tick += (s, ex) =>
            {
                this.CountDownNumber--;
                if (IsPay == true)
                {
                    IsPay = false;
                    this.CountDownNumber = 15;
                    Messenger.Default.Send(ERPPayStatusEnum.success, "ERPPayStatus");
                }
                if (this.CountDownNumber <= 0)
                {
                    this.CountTimer?.Stop();
                    HttpWebRevImp.Instance.Close();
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
        /// Calls the ERPService getPayInfo trade and returns its returnCode whenever a response
        /// object comes back, even if data is null. transactionRSP and OrderId change only when
        /// data is present. A null response gives NetTradeError and an exception gives
        /// NetWorkError, and each case is logged.
        /// </summary>
        public int GetPayInfo(ERPGetQrCodeRequest req, ref ERPGetPayInfoRSP transactionRSP)
        {
            ITradeInterface tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            ERPResult<ERPGetPayInfoRSP> datas = new ERPResult<ERPGetPayInfoRSP>();
            try
            {
                tradeService.ExcTrade<ERPGetQrCodeRequest, ERPResult<ERPGetPayInfoRSP>>("ERPService", "getPayInfo", req, ref datas);
                if (datas != null)
                {
                    if (datas.data != null)
                    {
                        transactionRSP = datas.data;
                        OrderId = transactionRSP.order_id;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("ERP,getPayInfo,rsp.data==null", PelveNoTypeEnum.FlowLog);
                    }
                    return datas.returnCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("ERP,getPayInfo,rsp==null", PelveNoTypeEnum.FlowLog);
                    return (int)TradeCodeEnum.NetTradeError;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"ERP,getPayInfo, Exception={ex.Message}", PelveNoTypeEnum.FlowLog);
                //捕获通讯异常
                return (int)TradeCodeEnum.NetWorkError;
            }
        }
    }

    /// <summary>
    /// One period option. months is a plain property without notification, while IsSelected
    /// notifies so bindings follow selection changes.
    /// </summary>
    public class ERPMonthsItem : ObservableObject
    {
        public int months { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged(() => this.IsSelected); }
        }
    }

    /// <summary>
    /// Payload sent on the "ERPGetQrcode" token. status starts as other, and only the QR success
    /// path sets Success.
    /// </summary>
    public class GetQrcodeResultMessenge
    {
        public ERPGetQrcodeResultEnum status;
        public string messenge;

        public GetQrcodeResultMessenge()
        {
            status = ERPGetQrcodeResultEnum.other;
        }
    }
}
