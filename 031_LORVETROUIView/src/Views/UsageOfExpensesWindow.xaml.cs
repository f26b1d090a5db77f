/*
 * Shows a renewal dialog that reports the store's charge type and consultation counts fetched from
 * the ERP service. IsCanShow first checks an in-memory "not today" refusal and then a show flag
 * cached on StoreInfoDmn, which GetRemoteConfig fills from the APPM web service. On load,
 * InitCharge fetches the charge type and picks which area is visible, and only if that succeeds
 * does GetPackageInfo fetch totals and used counts. Both write into the ERPOrderData singleton
 * that serves as the window's DataContext, and each failure is logged while the counts fall back
 * to -1.
 */
using BriviNex.Manager;
using SyreTia.Log;
using DradaRio.Store;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.ERP.Entries.RequestEntry;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.UI.View.Views.DrugstoreCenter;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace LORVETRO.UI.View.Views
{
    /// <summary>
    /// S71续费提醒弹框(续费使用情况)
    /// </summary>
    public partial class UsageOfExpensesWindow : Window
    {
        /// <summary>
        /// 是否当天不在展示
        /// </summary>
        public static bool IsUserRefusePrompt = false;

        private static DateTime lastRefuseTime;


        /// <summary>
        /// Reads and replaces the process-wide ERPOrderData instance, so setting it affects every
        /// user of that instance, not just this window.
        /// </summary>
        public ERPOrderData Data
        {
            get
            {
                return ERPOrderData.Instance;
            }
            set
            {
                ERPOrderData.Instance = value;
            }
        }

        /// <summary>
        /// Starts at -2, which is none of the types InitCharge maps, and keeps that value if
        /// InitCharge fails.
        /// </summary>
        public int monthlyType = -2;

        public UsageOfExpensesWindow()
        {
            InitializeComponent();
            // The DataContext is the singleton object itself, so bindings follow what InitCharge
            // and GetPackageInfo write into it; if Data is later replaced, this window keeps the
            // old object.
            this.DataContext = Data;
        }

        /// <summary>
        /// 是否当天展示过
        /// </summary>
        /// <returns></returns>
        public bool IsCanShow()
        {
            // A refusal from an earlier day simply fails the date test and falls through; unlike
            // the arrears check, the flag itself is not cleared.
            if (IsUserRefusePrompt)
            {//在内存里判断是否有
                DateTime now = DateTime.Now;
                DateTime todayStart = new DateTime(now.Year, now.Month, now.Day);
                DateTime todayEnd = todayStart.AddDays(1);

                if (lastRefuseTime > todayStart && lastRefuseTime < todayEnd)
                {//今天不再提示
                    return false;
                }
            }

            // A negative cached value means the flag is not fetched yet or the last fetch failed,
            // so the server is asked. After that, 1 shows the dialog and any other value, such as
            // 0, hides it without another call.
            if (StoreInfoDmn.Instance.IsShowDialog < 0)
            {
                GetRemoteConfig();
            }
            if (StoreInfoDmn.Instance.IsShowDialog == 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 远程获取是否弹框
        /// </summary>
        public void GetRemoteConfig()
        {
            var tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as Trade.Interface.ITradeInterface;

            var req = new TokenIdParam();
            Result<String> rsp = new Result<string>();
            try
            {
                tradeService.ExcTrade("APPMWebService", "GetStoreDialogConfig", req, ref rsp);
                if (rsp != null && rsp.resultCode == 0)
                {
                    int temp;
                    // Only a result that parses as an integer is cached: "1" stores 1 and returns
                    // early, while "abc" is logged and falls through to the -1 below.
                    var hasValue = int.TryParse(rsp.result, out temp);
                    if (hasValue)
                    {
                        StoreInfoDmn.Instance.IsShowDialog = temp;
                        return;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} GetRemoteConfig resultcode={rsp?.resultCode} result={rsp.result} msg={rsp.msg}");
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} GetRemoteConfig resultcode={rsp?.resultCode} result={rsp?.result} msg={rsp?.msg}");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} GetRemoteConfig ", ex);
            }
            // Every failure path, whether a bad code, unparsable text or an exception, ends here
            // with -1, so the next IsCanShow call asks the server again.
            StoreInfoDmn.Instance.IsShowDialog = -1;
        }

        /// <summary>
        /// 初始化计费类型
        /// </summary>
        public bool InitCharge()
        {
            PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} InitCharge start");

            var tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as Trade.Interface.ITradeInterface;

            var req = new ERPRequestBase();
            ERPResult<InitChargeRSP> rsp = new ERPResult<InitChargeRSP>();
            try
            {
                tradeService.ExcTrade("ERPService", "initCharge", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.returnCode == 0 && rsp.data != null)
                    {
                        // monthlyType is stored before branching so GetPackageInfo can send it.
                        // The count area is shown only for type 1; -1, 2 and any other code show
                        // the chain area, and unknown codes get an empty fee type.
                        monthlyType = rsp.data.monthlyType;
                        //客户类型，-1-基础(包月) 门店自己的次数;1-包次(次卡) 门店自己的次数，2-包月(包月连锁) 连锁总部的次数;0-其他 门店不可用
                        if (monthlyType == -1)
                        {
                            Data.ClientFeeType = "包月";
                            numberArea.Visibility = Visibility.Hidden;
                            chainArea.Visibility = Visibility.Visible;
                        }
                        else if (monthlyType == 1)
                        {
                            Data.ClientFeeType = "次卡";
                            numberArea.Visibility = Visibility.Visible;
                            chainArea.Visibility = Visibility.Hidden;
                        }
                        else if (monthlyType == 2)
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
                    else
                    {
                        PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} InitCharge (returnCode={rsp.returnCode})!=0  || data=null");
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} InitCharge rsp==null");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} InitCharge ", ex);
            }

            // On failure the layout matches an unknown type and the counts are cleared, so the
            // window still renders; returning false stops Window_Loaded from querying package
            // info.
            Data.ClientFeeType = "";
            numberArea.Visibility = Visibility.Hidden;
            chainArea.Visibility = Visibility.Visible;
            SeDefaultUsedNumber();
            return false;
        }


        /// <summary>
        /// 查询 续费情况
        /// </summary>
        public bool GetPackageInfo()
        {
            var tradeService = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as Trade.Interface.ITradeInterface;

            var req = new GetPackageInfoRequest();
            // The type is sent as text, so the branches below compare strings such as "-1", "1"
            // and "2".
            req.monthlyType = monthlyType.ToString();
            ERPResult<GetPackageInfoRSP> rsp = new ERPResult<GetPackageInfoRSP>();
            try
            {
                tradeService.ExcTrade("ERPService", "getPackageInfo", req, ref rsp);
                if (rsp?.data != null)
                {
                    if (rsp.returnCode == 0)
                    {//门店类型 -1基础（包月）;1包次(次卡);2包月(包月连锁)
                        if (req.monthlyType == (-1).ToString())
                        {//门店自己是包月的，此时的次数是没有的
                            SeDefaultUsedNumber();
                        }
                        else
                        {
                            Data.ChainTallNumber = rsp.data.total;
                            Data.DrugstoreTallNumber = rsp.data.total;

                            Data.ChainUsedNumber = rsp.data.chainUsed;
                            Data.DrugstoreUsedNumber = rsp.data.storeUsed;

                            // Chain remaining is total minus chain usage, and the store's
                            // remaining depends on the type. Example: total 100, chainUsed 30 and
                            // storeUsed 5 give 70 for type 2 and 95 for type 1. For any other
                            // type, DrugstoreRemainingNumber keeps its previous value.
                            Data.ChainRemainingNumber = rsp.data.total - rsp.data.chainUsed;
                            if (req.monthlyType == 2.ToString())
                            {
                                Data.DrugstoreRemainingNumber = rsp.data.total - rsp.data.chainUsed;
                            }
                            else if (req.monthlyType == 1.ToString())
                            {
                                Data.DrugstoreRemainingNumber = rsp.data.total - rsp.data.storeUsed;
                            }
                        }
                        // Returns true whenever returnCode is 0 and data is present, including the
                        // monthly branch that writes no real counts.
                        return true;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} GetPackageInfo returnCode={rsp.returnCode}");
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} GetPackageInfo rsp?.data==null");
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"{nameof(UsageOfExpensesWindow)} GetPackageInfo ", ex);
            }
            SeDefaultUsedNumber();
            return false;
        }

        /// <summary>
        /// -1 in all six total, used and remaining fields is the value written whenever counts are
        /// unavailable or don't apply.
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

        /// <summary>
        /// Same wrapping as in the arrears reminder: content pinned to its design size and placed
        /// over a dimmed, owner-sized backdrop that closes the window without setting DialogResult.
        /// </summary>
        new public bool? ShowDialog()
        {
            var content = this.Content as FrameworkElement;
            content.Width = this.Width;
            content.Height = this.Height;

            Owner = Owner ?? Application.Current.MainWindow;
            if (Owner.WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
            }

            Border hideBorder = new Border();
            hideBorder.Width = Owner.ActualWidth;
            hideBorder.Height = Owner.ActualHeight;
            hideBorder.Background = Brushes.Black;
            hideBorder.Opacity = 0.3;
            hideBorder.MouseDown += (s, e) =>
            {
                Close();
            };
            RemoveLogicalChild(content);


            Grid grid = new Grid();
            grid.Children.Add(hideBorder);
            grid.Children.Add(content);
            Content = grid;
            return base.ShowDialog();
        }

        /// <summary>
        /// The "not today" button records the refusal in the static fields read by IsCanShow, then
        /// ends with true like the other button.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IsUserRefusePrompt = true;
            lastRefuseTime = DateTime.Now;

            this.DialogResult = true;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Package info depends on the monthlyType that InitCharge sets, so it is queried only
            // after that call succeeds; both calls run inside the Loaded handler.
            if (InitCharge())
            {
                GetPackageInfo();
            }
        }
    }
}
