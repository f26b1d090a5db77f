/*
 * Drives the pharmacy ERP page. Each method fetches one thing from the ERP trade service through
 * ExcTrade on the "ERPService" channel, then writes the result into the shared ERPOrderData
 * singleton or shows and hides named panels. On load and after the payment dialog closes,
 * InitCharge runs first to store monthlyType, and GetPackageInfo then sends that value to fetch
 * usage counts. Pay asks IsPayDisable for the payment state before opening ERPPay, and the order
 * list comes through Refresh, which throttles calls, and GetOrder, which filters and sorts
 * records. Failures are logged and shown through ShowPrompt, and the counters fall back to -1.
 */
using SyreTia.Log;
using LORVETRO.Trade.ERP.Entries.RequestEntry;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.StepNode;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORVETRO.UI.View.Views.DrugstoreCenter
{
    /// <summary>
    /// ERPOrderControl.xaml 的交互逻辑
    /// </summary>
    public partial class ERPOrderControl : StepNodeBase
    {
        /// <summary>
        /// Reads and writes ERPOrderData.Instance, so this control shares one set of order, page
        /// and counter values with anything else that uses that singleton; assigning here replaces
        /// the singleton for all of them.
        /// </summary>
        public ERPOrderData Data
        {
            get { return ERPOrderData.Instance; }
            set { ERPOrderData.Instance = value; }
        }
        /// <summary>
        /// Starts at DateTime.MinValue, so the first Refresh call always passes the two-second
        /// throttle.
        /// </summary>
        DateTime lastRefreshTime;
        /// <summary>
        /// price, storeName and storeAddr are filled through ref by IsPayDisable and then passed to
        /// the ERPPay dialog by Pay.
        /// </summary>
        double price;
        string storeName = "";
        string storeAddr = "";
        /// <summary>
        /// Billing mode set by InitCharge and sent by GetPackageInfo; if InitCharge fails it keeps
        /// its previous value (at first -2), and GetPackageInfo then sends that older value.
        /// </summary>
        public int monthlyType = -2;
        public ERPOrderControl()
        {
            InitializeComponent();
            // Because the control binds to the singleton, values set on Data before this control
            // exists show at once.
            DataContext = Data;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //获取缴费方式
            if (InitCharge())
            {
                // GetPackageInfo runs only after a successful InitCharge, because it sends the
                // monthlyType that call stores.
                GetPackageInfo();
            }

            // Runs whether or not the charge calls succeeded, so loading the control can open the
            // ERPPay dialog at once when payment is enabled.
            Pay();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void Refresh()
        {
            //刷新2秒内不可多次刷新
            DateTime currentTime = DateTime.Now;
            // Calls less than two seconds after the last accepted one are ignored. A negative
            // difference means the clock moved back; resetting the stamp then keeps the block from
            // lasting until the clock passes the old value again. Example: last accepted at t=100
            // s and the clock set back to t=40 s, so the stamp becomes 40 and a call at t=42 s
            // goes through.
            if ((currentTime - lastRefreshTime).TotalSeconds < 2)
            {
                if ((currentTime - lastRefreshTime).TotalSeconds < 0)
                {
                    lastRefreshTime = currentTime;
                }
                return;
            }
            // The stamp is taken before the ERP call, so a slow or failed call still blocks
            // retries for two seconds.
            lastRefreshTime = currentTime;

            //获取缴费记录
            ObservableCollection<ERPOrderItem> newItems = new ObservableCollection<ERPOrderItem>();
            // newItems stays the empty collection created above unless GetOrder receives data, so
            // a zero return code with no data clears the list.
            var result = GetOrder(ref newItems);

            if (result == 0)
            {
                // Assigning AllOrderItems makes ERPOrderData recompute the page count and jump
                // back to page 1.
                Data.AllOrderItems = newItems;
            }
            else
            {
                ShowPrompt("获取缴费记录失败！", string.Format("ERP,获取交易记录失败reult={0}", result));
            }
        }

        /// <summary>
        /// 获取缴费记录
        /// </summary>
        /// <param name="orderItems"></param>
        /// <returns></returns>
        public int GetOrder(ref ObservableCollection<ERPOrderItem> orderItems)
        {
            // Returns the ERP return code when a response arrives, -100 when the response object
            // is null and -1 when anything throws. orderItems is replaced only when the response
            // carries data; otherwise the caller's collection is left as it is.
            var trade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

            ERPRequestBase req = new ERPRequestBase();
            ERPResult<List<ERPTransactionRSP>> rsp = new ERPResult<List<ERPTransactionRSP>>();
            try
            {
                // rsp is passed by ref, so ExcTrade may replace the object created above, even
                // with null, which is why it is checked afterwards.
                trade.ExcTrade("ERPService", "transaction", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.data != null)
                    {
                        ObservableCollection<ERPOrderItem> newItems = new ObservableCollection<ERPOrderItem>();
                        // Records are sorted newest first by createTime, so page 1 in ERPOrderData
                        // shows the latest orders.
                        foreach (var r in rsp.data.OrderByDescending(o => o.createTime).ToList())
                        {
                            // Records with this status are skipped entirely. The other status and
                            // type codes below map to display text, and any code that matches none
                            // of them leaves payType or orderStatus unassigned.
                            if (r.status != "O00030001")//订单不显示未付款状态

                            {
                                ERPOrderItem erpOrderItem = new ERPOrderItem();
                                erpOrderItem.TransactionInfo = r;
                                //支付类型1支付宝，2微信
                                if (r.type == "O00090002")
                                {
                                    erpOrderItem.payType = "微信";
                                }
                                else if (r.type == "O00090001")
                                {
                                    erpOrderItem.payType = "支付宝";
                                }
                                //订单状态1未支付，2支付完成，3已退款
                                if (r.status == "O00030002")
                                {
                                    erpOrderItem.orderStatus = "已支付";
                                }
                                else if (r.status == "O00030003")
                                {
                                    erpOrderItem.orderStatus = "已退款";
                                }
                                newItems.Add(erpOrderItem);
                            }
                        }
                        orderItems = newItems;
                    }

                    // The return code is passed back even when data was null, and the caller
                    // decides from this code alone whether to use the list.
                    return rsp.returnCode;
                }
                else
                {
                    return -100;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("ERP,获取交易记录失败:{0}", ex));
                return -1;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Runs the same status check and dialog as on load.
            Pay();
        }

        /// <summary>
        /// 判断支付 是否要禁用
        /// </summary>
        /// <param name="price"></param>
        /// <param name="storeName"></param>
        /// <param name="storeAddr"></param>
        /// <returns></returns>
        public bool IsPayDisable(ref double price, ref string storeName, ref string storeAddr)
        {
            // Returns true only when the call succeeds with return code 0 and pay_conf equals the
            // first code below; that branch also fills the three ref values and enables the pay
            // button. Every other outcome shows a prompt or logs, returns false and leaves the ref
            // values unchanged.
            var trade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

            ERPRequestBase req = new ERPRequestBase();
            ERPResult<ERPGetPayStatusRSP> rsp = new ERPResult<ERPGetPayStatusRSP>();
            try
            {
                // Both panels are hidden before the call, so after an error, an unknown pay_conf
                // or an exception, neither the order area nor the not-open area is shown.
                order.Visibility = Visibility.Hidden;
                noOpenArea.Visibility = Visibility.Hidden;
                trade.ExcTrade("ERPService", "getPayStatus", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.returnCode == 0)
                    {
                        if (rsp.data != null)
                        {
                            if (rsp.data.pay_conf != null)
                            {
                                if ("S00070000" == rsp.data.pay_conf)
                                {
                                    order.Visibility = Visibility.Visible;
                                    noOpenArea.Visibility = Visibility.Collapsed;
                                    double fAmount = 0;
                                    // amount arrives as text; if it doesn't parse under the
                                    // current culture, price becomes 0 rather than keeping an
                                    // older value.
                                    if (double.TryParse(rsp.data.amount, out fAmount))
                                    {
                                        price = fAmount;
                                    }
                                    else
                                    {
                                        price = 0;
                                    }

                                    storeName = rsp.data.storeName;
                                    storeAddr = rsp.data.address;

                                    payCostBtn.IsEnabled = true;
                                    return true;
                                }
                                else if ("S00070001" == rsp.data.pay_conf)
                                {
                                    PelveNo.Instance.WriteLog("ERP,禁用支付");
                                    order.Visibility = Visibility.Collapsed;
                                    noOpenArea.Visibility = Visibility.Visible;
                                    // This branch only disables the button and swaps the panels,
                                    // then falls through to return false without a prompt.
                                    payCostBtn.IsEnabled = false;
                                }
                                else
                                {
                                    ShowPrompt("获取数据失败！", "ERP,getPayStatus,Pay_conf != S00070000 && Pay_conf != S00070001");
                                }
                            }
                            else
                            {
                                ShowPrompt("获取数据失败！", "ERP,getPayStatus,rsp.data.pay_conf == null ");
                            }
                        }
                        else
                        {
                            ShowPrompt("获取数据失败！", "ERP,getPayStatus,rsp.data == null ");
                        }

                    }
                    else if (!string.IsNullOrEmpty(rsp?.data?.reason))
                    {
                        ShowPrompt(rsp.data.reason, "ERP,returncode!=0");
                    }
                    else
                    {
                        ShowPrompt("获取数据失败！", string.Format("ERP,string.IsNullOrEmpty(rsp?.data?.reason),returncode={0}", rsp?.returnCode));
                    }

                }
                else
                {
                    ShowPrompt("获取数据失败！", "ERP,getPayStatus,rsp == null");
                }
            }
            catch (Exception ex)
            {
                ShowPrompt("获取数据失败！", "ERP,获取支付开启状态异常", ex);
            }
            return false;
        }

        /// <summary>
        /// 提示
        /// </summary>
        /// <param name="promptStr"></param>
        /// <param name="logStr"></param>
        /// <param name="e"></param>
        public void ShowPrompt(string promptStr, string logStr, Exception e = null)
        {
            // Every error path in this control ends here. The log gets logStr, with the exception
            // when one is given, and the user sees only promptStr in the shared prompt window with
            // a single confirm button.
            if (e != null)
            {
                PelveNo.Instance.WriteLog(logStr, e);
            }
            else
            {
                PelveNo.Instance.WriteLog(logStr);
            }
            LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText(promptStr, null, "确定");
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each order row's Grid has its ERPOrderItem as DataContext; the detail window opens
            // modally and writes that item into the shared ERPOrderStatusData singleton.
            new ERPOrderStatus((sender as Grid).DataContext as ERPOrderItem).ShowDialog();
        }

        private void firstPageBtn_Click(object sender, RoutedEventArgs e)
        {
            // Setting CurrentPage, even to the value it already has, makes ERPOrderData rebuild
            // OrderItems for that page.
            Data.CurrentPage = 1;
        }

        private void prevPageBtn_Click(object sender, RoutedEventArgs e)
        {
            // ERPOrderData does not bound CurrentPage itself, so the buttons keep it at page 1 or
            // above.
            if (Data.CurrentPage > 1)
            {
                Data.CurrentPage--;
            }
            else
            {
                Data.CurrentPage = 1;
            }
        }

        private void nextPageBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stops at TotalPage, which ERPOrderData derives from the full list each time the list
            // is replaced.
            if (Data.CurrentPage < Data.TotalPage)
            {
                Data.CurrentPage++;
            }
        }

        private void refreshBtn_Click(object sender, RoutedEventArgs e)
        {
            // The order list is reloaded only when payment is enabled, but the charge and package
            // counts are reloaded either way. Refresh still applies its two-second throttle.
            if (IsPayDisable(ref price, ref storeName, ref storeAddr))
            {
                Refresh();
            }

            //获取包月信息
            if (InitCharge())
            {
                GetPackageInfo();
            }
        }

        public void Pay()
        {
            //获取缴费状态
            if (IsPayDisable(ref price, ref storeName, ref storeAddr))
            {
                // A mismatch with the cached store name only shows a notice; the payment dialog
                // still opens below.
                if (storeName != LORVETRO.Trade.RequestCachData.Instance.storeName)
                {
                    LORVETRO.UI.View.Views.Common.Prompt.PromptWindow2.Instance.SetPromptText("药店名称不一致，请联系客服4000000000。", true, "确定", null);
                }

                ERPPay dialog = new ERPPay(price, storeName, storeAddr);
                // Subscribed before ShowDialog, which blocks until the dialog closes, so the
                // callback reloads the order list and counts after whatever the payment changed.
                dialog.CloseCallBack += () =>
                {
                    Refresh();

                    //刷新缴费方式
                    if (InitCharge())
                    {
                        GetPackageInfo();
                    }
                };
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// 获取缴费方式
        /// </summary>
        /// <returns></returns>
        public bool InitCharge()
        {
            // Returns true only on return code 0, after setting monthlyType, ClientFeeType and
            // whichever of numberArea and chainArea is visible; the usage counts are left to
            // GetPackageInfo. Every failure path falls through to the reset at the end, which
            // blanks the fee type, shows the chain area and sets all counts to -1.
            var trade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

            ERPRequestBase req = new ERPRequestBase();
            ERPResult<InitChargeRSP> rsp = new ERPResult<InitChargeRSP>();
            try
            {
                trade.ExcTrade("ERPService", "initCharge", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.returnCode == 0)
                    {
                        //-1包月 1次卡 2连锁共享
                        monthlyType = (int)rsp.data.monthlyType;
                        // Only mode 1 shows numberArea; -1, 2 and any other value show chainArea.
                        if (monthlyType == -1)//包月
                        {
                            Data.ClientFeeType = "包月";

                            numberArea.Visibility = Visibility.Hidden;
                            chainArea.Visibility = Visibility.Visible;
                        }
                        else if (monthlyType == 1)//次卡
                        {
                            Data.ClientFeeType = "次卡";

                            numberArea.Visibility = Visibility.Visible;
                            chainArea.Visibility = Visibility.Hidden;
                        }
                        else if (monthlyType == 2)//连锁共享
                        {
                            Data.ClientFeeType = "连锁共享";

                            numberArea.Visibility = Visibility.Hidden;
                            chainArea.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            Data.ClientFeeType = "";

                            numberArea.Visibility = Visibility.Hidden;
                            chainArea.Visibility = Visibility.Visible;
                        }
                        return true;
                    }
                    else if (!string.IsNullOrEmpty(rsp?.data?.reason))
                    {
                        ShowPrompt(rsp.data.reason, string.Format("ERP,returncode=={0}", rsp?.returnCode));
                    }
                    else if (rsp.returnCode == -3)
                    {
                        ShowPrompt("获取'套餐费用'数据失败:\n未找到设备!", string.Format("ERP InitCharge rsp?.returnCode={0}", rsp?.returnCode));
                    }
                    else
                    {
                        ShowPrompt("获取'套餐费用'数据失败！", string.Format("ERP InitCharge rsp?.returnCode={0}", rsp?.returnCode));
                    }
                }
                else
                {
                    ShowPrompt("获取'套餐费用'数据失败！", "ERP InitCharge rsp == null");
                }
            }
            catch (Exception ex)
            {
                ShowPrompt("获取'套餐费用'数据失败！", "ERP InitCharge", ex);
            }

            // Reached only after a failure, because success returns above.
            Data.ClientFeeType = "";

            numberArea.Visibility = Visibility.Hidden;
            chainArea.Visibility = Visibility.Visible;
            SeDefaultUsedNumber();

            return false;
        }

        /// <summary>
        /// 获取套餐费用详情
        /// </summary>
        /// <returns></returns>
        public bool GetPackageInfo()
        {
            // Sends the monthlyType left by InitCharge and returns true only when data is present
            // and the return code is 0. In mode -1, all counts go to -1, which ErpNumberConverter
            // renders as "--". In other modes, both totals take total, the used counts come from
            // chainUsed and storeUsed, and the remaining counts are derived below. Any failure
            // ends in the same -1 reset.
            var trade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

            GetPackageInfoRequest req = new GetPackageInfoRequest();
            req.monthlyType = monthlyType.ToString();
            ERPResult<GetPackageInfoRSP> rsp = new ERPResult<GetPackageInfoRSP>();
            try
            {
                trade.ExcTrade("ERPService", "getPackageInfo", req, ref rsp);
                // data is tested before the return code, so an error response without data takes
                // the last branch and no reason can be shown.
                if (rsp?.data != null)
                {
                    if (rsp.returnCode == 0)
                    {
                        //包月
                        if (req.monthlyType == "-1")
                        {
                            SeDefaultUsedNumber();
                        }
                        else
                        {
                            Data.ChainTallNumber = rsp.data.total;
                            Data.DrugstoreTallNumber = rsp.data.total;

                            Data.ChainUsedNumber = rsp.data.chainUsed;
                            Data.DrugstoreUsedNumber = rsp.data.storeUsed;

                            // Not clamped: with total 100 and chainUsed 120 this is -20.
                            Data.ChainRemainingNumber = rsp.data.total - rsp.data.chainUsed;
                            //连锁共享
                            if (req.monthlyType == "2")
                            {
                                if (rsp.data.total <= rsp.data.chainUsed)
                                {
                                    Data.DrugstoreRemainingNumber = 0;
                                }
                                else
                                {
                                    Data.DrugstoreRemainingNumber = rsp.data.total - rsp.data.chainUsed;
                                }
                            }
                            else if (req.monthlyType == "1")
                            {
                                if (rsp.data.total <= rsp.data.storeUsed)
                                {
                                    Data.DrugstoreRemainingNumber = 0;
                                }
                                else
                                {
                                    Data.DrugstoreRemainingNumber = rsp.data.total - rsp.data.storeUsed;
                                }
                            }
                        }
                       
                        return true;
                    }
                    else if (!string.IsNullOrEmpty(rsp?.data?.reason))
                    {
                        ShowPrompt(rsp.data.reason, string.Format("ERP,returncode=={0}", rsp?.returnCode));
                    }
                    else if (rsp.returnCode == -3)
                    {
                        ShowPrompt("获取'套餐费用'数据失败:\n未找到设备!", string.Format("ERP InitCharge rsp?.returnCode={0}", rsp?.returnCode));
                    }
                    else
                    {
                        ShowPrompt("获取'套餐费用'数据失败！", string.Format("ERP InitCharge rsp?.returnCode={0}", rsp?.returnCode));
                    }
                }
                else
                {
                    ShowPrompt("获取'套餐费用'数据失败！", "ERP InitCharge rsp == null");
                } 
            }
            catch (Exception ex)
            {
                ShowPrompt("获取'套餐费用'数据失败！", "ERP InitCharge", ex);
            }
            SeDefaultUsedNumber();
            return false;
        }

        /// <summary>
        /// Sets all six counters to -1, the same value ERPOrderData starts them at.
        /// </summary>
        private void SeDefaultUsedNumber()
        {
            Data.ChainTallNumber = -1;
            Data.ChainRemainingNumber = -1;
            Data.ChainUsedNumber = -1;
            Data.DrugstoreTallNumber = -1;
            Data.DrugstoreRemainingNumber = -1;
            Data.DrugstoreUsedNumber = -1;
        }
    }
}
