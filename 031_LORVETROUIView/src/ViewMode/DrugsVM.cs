/*
 * Drives a paged drug-browsing screen. It loads second-level drug categories from the trade
 * service, then lists one page of drugs, either for the selected category or for a fuzzy search
 * text, and fills each drug's spec and stock from a separate detail call per drug. Assigning
 * CurrentPage is the one trigger for reloading a page, so commands, category selection, search and
 * the refresh timer all go through its setter into GetDrugs. A static lock serialises category
 * loading and guards the detail counter. A 30-second DispatcherTimer, started by Load and stopped
 * by UnLoad, reloads the page or the categories once enough time has passed, and ViewModelLocator
 * registers view models with SimpleIoc and hands them to views.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using DradaRio;
using LORVETRO.Trade.DTP.Entries;
using LORVETRO.Trade.DTP.Entries.RequestEntry;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LORVETRO.UI.View.ViewMode
{
   

    /// <summary>
    /// Holds the page state, the category list and the current page of drugs for binding. Page size
    /// and card width depend on the primary screen width, which the constructor checks.
    /// </summary>
    public class DrugsVM : GalaSoft.MvvmLight.ViewModelBase
    {
        #region 属性字段
        /// <summary>
        /// 药品宽度
        /// </summary>
        private int drugWidth = 0;

        /// <summary>
        /// 是否模糊查询
        /// </summary>
        private bool IsFuzzyQuery = false;

        /// <summary>
        /// 每页显示药品条数
        /// </summary>
        private int pageCount = 8;

        /// <summary>
        /// 刷新UI的定时器
        /// </summary>
        DispatcherTimer refreshTimer = null;

        /// <summary>
        /// 上次刷新时间
        /// </summary>
        DateTime lastRefreshTime;

        /// <summary>
        /// 当前页码
        /// </summary>
        private int currentPage = 1;

        /// <summary>
        /// 当前页码
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = value;
                RaisePropertyChanged(() => this.CurrentPage);
                // Every assignment reloads the page synchronously on the calling thread, even when
                // the value is unchanged, so other code writes CurrentPage = CurrentPage to force
                // a reload.
                GetDrugs();
            }
        }

        /// <summary>
        /// 总页码
        /// </summary>
        private int totalPage = 1;

        /// <summary>
        /// 总页码
        /// </summary>
        public int TotalPage
        {
            get
            {
                return totalPage;
            }
            set
            {
                // Set only by GetDrugs after a successful page load; NextCommand uses it as the
                // upper bound.
                totalPage = value;
                RaisePropertyChanged(() => this.TotalPage);
            }
        }

        /// <summary>
        /// 药品宽度
        /// </summary>
        public int DrugWidth
        {
            get
            {
                return drugWidth;
            }
            set
            {
                // Set once in the constructor: 251 on screens at least 1366 pixels wide, else 221.
                drugWidth = value;
                RaisePropertyChanged(() => this.DrugWidth);
            }
        }

        /// <summary>
        /// 模糊查询条件
        /// </summary>
        private string cond = "";

        #endregion

        #region 命令

        /// <summary>
        /// 初始化加载命令
        /// </summary>
        private RelayCommand load = null;

        /// <summary>
        /// 初始化加载命令
        /// </summary>
        public RelayCommand Load
        {
            get
            {
                // Each command is built on first read and cached in its field, so bindings always
                // get the same instance.
                return load ?? (load = new RelayCommand(() =>
                {
                    // Load always returns to category browsing and drops any earlier search.
                    IsFuzzyQuery = false;
                    // The constructor loads categories on a background task under this same lock,
                    // so this waits for that load to end and retries synchronously only if it left
                    // no categories. GetDrugType takes the lock again, which works because Monitor
                    // locks are re-entrant on one thread.
                    lock (LockObject)
                    {
                        if (SecondDrugTypes.Count == 0)
                        {
                            GetDrugType();
                        }

                    }
                    CurrentPage = 1;
                    // The timer only checks elapsed time every 30 seconds; RefreshTimer_Tick
                    // decides whether anything reloads.
                    refreshTimer.Start();
                }));
            }
        }

        /// <summary>
        /// 释放命令
        /// </summary>
        private RelayCommand unLoad = null;

        /// <summary>
        /// 释放命令
        /// </summary>
        public RelayCommand UnLoad
        {
            get
            {
                return unLoad ?? (unLoad = new RelayCommand(() =>
                {

                    // Stops the periodic checks while the view is unloaded; Load starts them
                    // again.
                    refreshTimer.Stop();
                }));
            }
        }

        /// <summary>
        /// 点击上一页按钮时触发
        /// </summary>
        private RelayCommand prevCommand = null;

        /// <summary>
        /// 点击上一页按钮时触发
        /// </summary>
        public RelayCommand PrevCommand
        {
            get
            {
                return prevCommand ?? (prevCommand = new RelayCommand(() =>
                {
                    // The bound is checked on the backing field, so a step past page 1 does
                    // nothing and triggers no reload.
                    if (currentPage <= 1)
                    {
                        return;
                    }

                    CurrentPage--;
                }));
            }
        }

        /// <summary>
        /// 点击下一页按钮时触发
        /// </summary>
        private RelayCommand nextCommand = null;

        /// <summary>
        /// 点击下一页按钮时触发
        /// </summary>
        public RelayCommand NextCommand
        {
            get
            {
                return nextCommand ?? (nextCommand = new RelayCommand(() =>
                {
                    // TotalPage starts at 1 and is updated after each successful load, so with a
                    // single page this returns without reloading.
                    if (currentPage >= totalPage)
                    {
                        return;
                    }

                    CurrentPage++;
                }));
            }
        }

        /// <summary>
        /// 点击第一页时触发
        /// </summary>
        private RelayCommand firstCommand = null;

        /// <summary>
        /// 点击第一页时触发
        /// </summary>
        public RelayCommand FirstCommand
        {
            get
            {
                return firstCommand ?? (firstCommand = new RelayCommand(() =>
                {
                    // Reloads page 1 even when already on it, because the setter always reloads.
                    CurrentPage = 1;
                }));
            }
        }

        /// <summary>
        /// 刷新药品
        /// </summary>
        private RelayCommand refreshCommand = null;

        /// <summary>
        /// 刷新药品
        /// </summary>
        public RelayCommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new RelayCommand(() =>
                {
                    // A manual refresh goes through the same 4-second throttle as the timer.
                    Refresh();
                }));
            }
        }

        /// <summary>
        /// 模糊查询命令
        /// </summary>
        private RelayCommand<string> findCommand = null;

        /// <summary>
        /// 模糊查询命令
        /// </summary>
        public RelayCommand<string> FindCommand
        {
            get
            {
                return findCommand ?? (findCommand = new RelayCommand<string>((string FuzzyQueryString) =>
                {
                    // Null or empty text is ignored, so clearing the search box does not leave
                    // search mode; only selecting a category or Load does.
                    if (!string.IsNullOrEmpty(FuzzyQueryString))
                    {
                        cond = FuzzyQueryString;
                        IsFuzzyQuery = true;
                        // This runs GetDrugs at once with category id "0" and this text, so Drugs
                        // already holds the results when it is checked below.
                        CurrentPage = 1;


                        // When the search finds no drugs, or the load failed and cleared the list,
                        // the text is broadcast as an MvvmLight message with the token
                        // dtpDrugFuzzyQuery.
                        if (Drugs == null || Drugs.Count == 0)
                        {
                            Messenger.Default.Send<string>(FuzzyQueryString, "dtpDrugFuzzyQuery");
                        }
                    }

                }));
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public DrugsVM()
        {
           
            // Wide screens get 8 drugs per page and 251-wide cards; others get 6 per page and
            // 221-wide cards. pageCount feeds both the request size and the TotalPage division.
            if (SystemParameters.PrimaryScreenWidth >= 1366)
            {
                pageCount = 8;
                DrugWidth = 251;
            }
            else
            {
                pageCount = 6;
                DrugWidth = 221;
            }

            // The collections start empty, so bindings and the Count checks in Load and GetDrugs
            // never see null.
            secondDrugTypes = new ObservableCollection<SecondLevelDrugType>();
            threeDrugType = new Dictionary<string, List<ThreeLevelDrugType>>();
            drugs = new ObservableCollection<DrugItem>();

            //创建定时器
            if (refreshTimer == null)
            {
                refreshTimer = new DispatcherTimer();
                // The timer is created stopped and ticks on the dispatcher of the thread that
                // built this view model.
                refreshTimer.Interval = TimeSpan.FromSeconds(30);
                refreshTimer.Tick += RefreshTimer_Tick;
            }
            // The count starts at construction, so the first timed reload can come about 20
            // minutes after creation.
            lastRefreshTime = DateTime.Now;
            // Categories load off the calling thread; Load waits on LockObject if this load is
            // still running.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                GetDrugType();
            });
        }



        #endregion    

        #region 每隔30秒扫描是否需要刷新药品(用于定时刷新)

        /// <summary>
        /// 刷新页面定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RefreshTimer_Tick(object sender, EventArgs e)
        {
            // Example: a last refresh 25 minutes ago goes to Refresh and reloads the current page;
            // 7 hours ago reloads the categories and then the page; 10 minutes ago does nothing.
            DateTime n = DateTime.Now;
            if ((n - lastRefreshTime).TotalMinutes > 20)
            {
                if ((n - lastRefreshTime).TotalHours > 6)
                {
                    // The time is stamped before the task starts, so ticks during the slow reload
                    // do not start another one.
                    lastRefreshTime = n;
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        GetDrugType();

                        // Self-assignment forces GetDrugs for the current page once the categories
                        // have been replaced; it runs on the background task, not the dispatcher.
                        CurrentPage = CurrentPage;
                    });

                    return;
                }
                Refresh();
            }
            else if ((n - lastRefreshTime).TotalMinutes < 0) //当系统时间修改为以前时，保证能正常刷新
            {
                // A negative gap means the clock moved back. Restarting the count here lets timed
                // reloads resume after 20 minutes instead of waiting for the clock to catch up.
                lastRefreshTime = n;
            }
        }
        /// <summary>
        /// 检查是否需要刷新页面
        /// </summary>
        private void Refresh()
        {
            DateTime n = DateTime.Now;
            //快速连续操作时不重复刷新
            if ((n - lastRefreshTime).TotalSeconds < 4)
            {
                // Calls within 4 seconds of the last refresh are dropped. A negative gap, from the
                // clock moving back, only resets the stamp, so the next call more than 4 seconds
                // later reloads.
                if ((n - lastRefreshTime).TotalSeconds < 0) //当系统时间修改为以前时，保证能正常刷新
                {
                    lastRefreshTime = n;
                }
                return;
            }
            // Example: a click 3 seconds after the last refresh is ignored. A click 5 seconds
            // after it reloads and restarts both the 4-second window and the 20-minute timer
            // window.
            lastRefreshTime = n;
            CurrentPage = CurrentPage;
        }


        #endregion

        #region 获取并解析药品分类信息

        /// <summary>
        /// 获取的药品二级分类的最大备注字数
        /// </summary>
        const int numWord = 20;

        /// <summary>
        /// 获取并解析药品分类信息
        /// </summary>
        public void GetDrugType()
        {
            // The lock is held for the whole request, so category loads from the constructor, from
            // Load and from the 6-hour timer path run one at a time.
            lock (LockObject)
            {
                ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
                getEJcategoryReq getEJcategoryReq = new getEJcategoryReq();
                Result<getEJcategoryRsp> getEJcategoryResult = new Result<getEJcategoryRsp>();

                try
                {
                    // The service and method names select the getEJcategory call, and the response
                    // comes back through the ref result.
                    tradeService.ExcTrade("DTPService", "getEJcategory", getEJcategoryReq, ref getEJcategoryResult);
                    
                    if (getEJcategoryResult != null && getEJcategoryResult.data != null)
                    {
                        #region  存储药品分类信息 

                        // The left categories, the right category and its children must all be
                        // present. Otherwise the current SecondDrugTypes are kept and the user is
                        // prompted.
                        if (getEJcategoryResult.data.left_category != null && getEJcategoryResult.data.right_category != null && getEJcategoryResult.data.right_category.childs != null)
                        {
                            // Maps a second-level id to its third-level types; here their names
                            // only build each item's remark text.
                            Dictionary<string, List<ThreeLevelDrugType>> dicThreeLeavelType = getEJcategoryResult.data.right_category.RightChildsDic;

                            this.ThreeDrugType.Clear();

                            // The categories are built into a new collection and assigned at the
                            // end, so the bound list is replaced with one change notification.
                            ObservableCollection<SecondLevelDrugType> secondTLevelType = new ObservableCollection<SecondLevelDrugType>();

                            foreach (SecondLevelDrugType item in getEJcategoryResult.data.left_category)
                            {               
                                // A category with no third-level entry keeps the remark it arrived
                                // with and is still listed.
                                if (dicThreeLeavelType.Keys.Contains(item.id))
                                {
                                    List<ThreeLevelDrugType> listThrLevLev = dicThreeLeavelType[item.id];
                                    StringBuilder strBuilder = new StringBuilder();

                                    foreach (var itm in listThrLevLev)
                                    {
                                        // Names are joined with a leading slash. Once the text
                                        // passes numWord (20) characters it is cut to 20 and the
                                        // loop stops.
                                        strBuilder.Append("/" + itm.name);
                                        if (strBuilder.Length > numWord)
                                        {
                                            strBuilder.Remove(numWord, strBuilder.Length - numWord);
                                            break;
                                        }
                                      
                                    }
                                    if (strBuilder.Length > 0)
                                    {
                                        // Drops the leading slash. Example: names A and B give
                                        // "/A/B", then "A/B"; a build that reaches 25 characters
                                        // is cut to 20 and ends at 19.
                                        strBuilder.Remove(0, 1);
                                    }
  
                                    item.remark = strBuilder.ToString();
                                }
                                secondTLevelType.Add(item);
                            }
                            SecondDrugTypes = secondTLevelType;
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("DTP,获取药品分类失败 !(rsp.data.left_category != null && rsp.data.right_category != null && rsp.data.right_category.childs != null)");
                            // Failures are logged and shown to the user through an MvvmLight
                            // message with the token DtpPrompt.
                            Messenger.Default.Send<string>("获取药品分类失败，请稍后重试！", "DtpPrompt");
                        }
                        #endregion

                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("DTP,获取药品分类失败 !(rsp != null && rsp.data != null)");
                        Messenger.Default.Send<string>("获取药品分类失败，请稍后重试！", "DtpPrompt");
                    }
                }
                catch (Exception ee)
                {
                    // Exceptions from the service are logged and prompted here, so they never
                    // reach the caller or the background task.
                    PelveNo.Instance.WriteLog("DTP,获取药品分类失败",ee);
                    Messenger.Default.Send<string>("获取药品分类失败，请稍后重试！", "DtpPrompt");
                }
            }
        }

        #endregion

        #region 获取药品信息（通过二级分类id和当前页进行查询）

        /// <summary>
        /// 获取药品信息（通过二级分类id和当前页进行查询）
        /// </summary>
        public void GetDrugs()
        {
            ObservableCollection<DrugItem> dItems = new ObservableCollection<DrugItem>();
            // Stays -1 unless GetData gets a response.
            int total = -1;
            string drufCategoryId = "";


           
            if (this.SecondDrugTypes != null && this.SecondDrugTypes.Count > 0)
            {
                // Search mode and an empty category list both query category id "0"; otherwise the
                // id of the selected second-level category is used.
                drufCategoryId = IsFuzzyQuery ? "0" : SecondDrugTypes[SecondItemIndex].id;
            }
            else
            {
                drufCategoryId = "0";
            }

            // The stored search text is sent only in search mode and is cleared otherwise, so a
            // later search must supply it again.
            cond = IsFuzzyQuery ? cond : "";

            // The page number comes from the backing field, which the CurrentPage setter has
            // already updated.
            if (GetData(currentPage, drufCategoryId, pageCount, cond, ref dItems, out total))
            {
                // Counts the outstanding detail requests; each task decrements it under LockObject
                // when it finishes, whether it succeeded or not.
                int drugCount = dItems.Count;
                bool getDrugStatus = true;
                foreach (var item in dItems)
                {
                    // One task per drug fetches its detail in parallel. Each foreach iteration has
                    // its own item variable, so each task updates its own drug.
                    Task.Factory.StartNew(() =>
                        {
                            DrugDetail detail = GetDrugDetail(item.id);

                            if (detail != null)
                            {
                                if (detail.spec != null && detail.spec.specOption != null && detail.spec.specOption.Count > 0)
                                {
                                    item.drugDetail = detail;
                                    // Only the first spec option is used: its title becomes the
                                    // shown specification and its stock becomes the inventory.
                                    item.specification = detail.spec.specOption[0].title;
                                    item.inventory = detail.spec.specOption[0].stock;

                                    // Example: a stock of 0 marks the drug as out of stock, and a
                                    // stock of 3 marks it as available.
                                    if (detail.spec.specOption[0].stock < 1)
                                    {
                                        item.hasDrug = false;
                                    }
                                    else
                                    {
                                        item.hasDrug = true;
                                    }
                                }
                                else
                                {
                                    // A detail without spec options is logged but does not fail
                                    // the page; the drug is listed without spec or stock.
                                    PelveNo.Instance.WriteLog("Dtp 获取药品详情失败 drugid=" + item?.id + "  没有药品规格");
                                }
                                
                            }
                            else
                            {
                                // One missing detail makes the whole page fail below.
                                getDrugStatus = false;
                                PelveNo.Instance.WriteLog("Dtp 获取药品详情失败 drugid=" + item?.id);
                            }
                            lock (LockObject)
                            {
                                drugCount--;
                            }
                        });
                }

                // Blocks the calling thread, polling every 100 ms, until every detail task has
                // finished; with no drugs the loop is skipped.
                while (drugCount > 0)
                {
                    Thread.Sleep(100);
                    PelveNo.Instance.WriteLog("Dtp 获取药品");
                }
                // If any detail failed, the shown list is emptied and the user prompted; TotalPage
                // keeps its old value.
                if (!getDrugStatus)
                {
                    if (Drugs!=null)
                    {
                        Drugs.Clear();
                    }
                    Messenger.Default.Send<string>("获取药品失败，请稍后重试！", "DtpPrompt");
                    return;
                }

                // The new page replaces the collection, so the view rebinds once.
                this.Drugs = dItems;

                // Rounds up. Example: a total of 17 with 8 per page gives 2 remainder 1, so 3
                // pages; a total of 16 gives 2; a total of 0 gives 0.
                TotalPage = total % pageCount == 0 ? total / pageCount : total / pageCount + 1;
            }
            else
            {
                // A failed list request empties the shown drugs and prompts the user.
                if (Drugs != null)
                {
                    Drugs.Clear();
                }
                Messenger.Default.Send<string>("获取药品失败，请稍后重试！", "DtpPrompt");
            }
        }

        /// <summary>
        /// 获取药品信息（通过二级分类id和当前页进行查询）
        /// </summary>
        /// <param name="page">当前页</param>
        /// <param name="id">二级分类的id</param>
        /// <param name="pSize">每页显示药品条数</param>
        /// <param name="cond">模糊查询条件</param>
        /// <param name="DItems">药品信息</param>
        /// <param name="total">总条数</param>
        /// <returns>是否获取成功</returns>
        public bool GetData(int page, string id, int pSize, string cond, ref ObservableCollection<DrugItem> DItems, out int total)
        {
            // A failed call reports a total of -1.
            total = -1;

            ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            getCategorygoodsReq getCategorygoodsReq = new getCategorygoodsReq();
            getCategorygoodsReq.page = page;
            getCategorygoodsReq.categoryid = id;
            // psize is the page size chosen in the constructor; page numbers start at 1, as
            // CurrentPage does.
            getCategorygoodsReq.psize = pSize;
            getCategorygoodsReq.cond = cond;
            getCategorygoodsResult getCategorygoodsResult = new getCategorygoodsResult();
            try
            {
                tradeService.ExcTrade("DTPService", "getCategorygoods", getCategorygoodsReq, ref getCategorygoodsResult);

                if (getCategorygoodsResult != null)
                {
                    // total is read before the item checks, so it is set even when the method then
                    // returns false.
                    total = getCategorygoodsResult.total;
                    getCategorygoodsRsp Items = getCategorygoodsResult.RightChildsDic;
                    // The response, its item list and its image prefix must all be present for the
                    // method to succeed.
                    if (Items != null && Items.items != null && Items.imgPrefix != null)
                    {
                        string preImg = "";
                        if (Items.imgPrefix != null)
                        {
                            preImg = Items.imgPrefix;
                        }

                        foreach (var item in Items.items)
                        {
                            // thumb is rewritten in place with imgPrefix in front. The item is
                            // then appended to DItems, which grows rather than being replaced.
                            item.thumb = preImg + item.thumb;
                            DItems.Add(item);
                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Exceptions are swallowed without logging and reported only as false.
                return false;
            }
        }

        /// <summary>
        /// 获取药品详情
        /// </summary>
        /// <param name="id">药品id</param>
        /// <returns>药品详情</returns>
        private DrugDetail GetDrugDetail(string id)
        {
            ITradeInterface tradeService = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            SpacReq spreq = new SpacReq();
            spreq.goodsid = id;
            Result<DrugDetail> rsp = new Result<DrugDetail>();

            try
            {
                // One service call per drug id; GetDrugs calls this from many tasks at once.
                tradeService.ExcTrade("DTPService", "spac", spreq, ref rsp);

                // A missing response or missing data gives null, which GetDrugs treats as a failed
                // page.
                if (rsp != null && rsp.data != null)
                {
                    return rsp.data;
                }
            }
            catch (Exception ee)
            {
                PelveNo.Instance.WriteLog("DTP,获取药品详情失败",ee);
                return null;
            }

            return null;
        }

        #endregion

        #region 属性字段

        /// <summary>
        /// 二级分类药品索引
        /// </summary>
        private int secondItemIndex = 0;

        /// <summary>
        /// 二级分类药品索引
        /// </summary>
        public int SecondItemIndex
        {
            get { return secondItemIndex; }
            set
            {
                // Out-of-range indexes are ignored without a reload, as is any index while no
                // categories are loaded.
                if (value < 0 || value >= SecondDrugTypes.Count)
                {
                    return;
                }
                secondItemIndex = value;
                RaisePropertyChanged(() => SecondItemIndex);
                //当选择药品分类列表的时候重置模糊查询标记
                IsFuzzyQuery = false;
                // Choosing a category leaves search mode and reloads from page 1.
                CurrentPage = 1;
            }
        }

        /// <summary>
        /// 二级药品分类信息
        /// </summary>
        private ObservableCollection<SecondLevelDrugType> secondDrugTypes;

        /// <summary>
        /// 二级药品分类
        /// </summary>
        public ObservableCollection<SecondLevelDrugType> SecondDrugTypes
        {
            get
            {
                return this.secondDrugTypes;
            }
            set
            {
                // GetDrugType replaces the whole collection, and it may do so on a background
                // task.
                this.secondDrugTypes = value;
                RaisePropertyChanged(() => this.SecondDrugTypes);
            }
        }

        /// <summary>
        /// 三级药品分类信息
        /// </summary>
        Dictionary<string, List<ThreeLevelDrugType>> threeDrugType;

        /// <summary>
        /// 三级药品分类
        /// </summary>
        public Dictionary<string, List<ThreeLevelDrugType>> ThreeDrugType
        {
            get
            {
                return this.threeDrugType;
            }
            set
            {
                this.threeDrugType = value;
                RaisePropertyChanged(() => this.ThreeDrugType);
            }
        }

        /// <summary>
        /// 药品信息
        /// </summary>
        private ObservableCollection<DrugItem> drugs;

        /// <summary>
        /// 药品信息
        /// </summary>
        public ObservableCollection<DrugItem> Drugs
        {
            get
            {
                return this.drugs;
            }
            set
            {
                // GetDrugs replaces the collection on each successful load and clears it in place
                // on failure.
                this.drugs = value;
                RaisePropertyChanged(() => this.Drugs);
            }
        }

        /// <summary>
        /// 锁对象
        /// </summary>
        private static object LockObject = new object();

        #endregion
    }




    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Points CommonServiceLocator at the MvvmLight SimpleIoc container, so the properties
            // below resolve from the registrations made here.
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default);
            // Registering does not build the view model. With SimpleIoc the first request
            // constructs DrugsVM, which starts its category load, and later requests return that
            // same instance.
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<DrugsVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LORVETRO.UI.View.ViewMode.Home.LoginVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LORVETRO.UI.View.ViewMode.DTP.SelectedDrugsViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ConfirmDrugOrderVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<MedicineOrderVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LORVETRO.UI.View.ViewMode.DrugstoreCenter.DtpLogisticsVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LORVETRO.UI.View.ViewMode.DrugstoreCenter.ERPOrderVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LORVETRO.UI.View.ViewMode.DrugstoreCenter.ERPPayVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LORVETRO.UI.View.ViewMode.Home.ChooseDrugVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ConsultRecordViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ConsultDetailsViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ChooseReasonVM>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ReminderOfArrearsViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LORVETRO.UI.View.ViewMode.DTP.SelectedDrugsViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<ForeignPrescriptionViewModel>();
            GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance.HuNanYBHomeViewModel>();
        }



        public DrugsVM DrugsVM
        {
            get
            {
                // Every read returns the shared instance, so all bindings see the same page and
                // search state.
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<DrugsVM>();
            }
        }

        public LORVETRO.UI.View.ViewMode.Home.LoginVM loginVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.Home.LoginVM>();
            }
        }

        /// <summary>
        /// 咨询会话与图片上传
        /// </summary>
        public LORVETRO.UI.View.ViewMode.DTP.SelectedDrugsViewModel ConsultVM
        {
            get
            {
                // Resolves the same type as SelectedDrugsVM, so both properties return one shared
                // instance.
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.DTP.SelectedDrugsViewModel>();
            }
        }

        /// <summary>
        /// 确认药品订单VM，下单并提交处方
        /// </summary>
        public ConfirmDrugOrderVM ConfirmDrugOrderVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<ConfirmDrugOrderVM>();
            }
        }

        /// <summary>
        /// 点方下单后，取药的医院、病人、取药方式、药品信息
        /// </summary>
        public MedicineOrderVM MedicineOrderVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<MedicineOrderVM>();
            }
        }

        /// <summary>
        /// 医药快递订单物流信息
        /// </summary>
        public LORVETRO.UI.View.ViewMode.DrugstoreCenter.DtpLogisticsVM DTPLogisticsVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.DrugstoreCenter.DtpLogisticsVM>();
            }
        }

        /// <summary>
        /// ERP取药的医院、病人、取药方式、药品信息
        /// </summary>
        public LORVETRO.UI.View.ViewMode.DrugstoreCenter.ERPOrderVM ERPOrderViewModel
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.DrugstoreCenter.ERPOrderVM>();
            }
        }

        /// <summary>
        /// 药店药品订单支付费用
        /// </summary>
        public LORVETRO.UI.View.ViewMode.DrugstoreCenter.ERPPayVM ERPPayViewModel
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.DrugstoreCenter.ERPPayVM>();
            }
        }

        /// <summary>
        /// 选择药品viewmodel
        /// </summary>
        public LORVETRO.UI.View.ViewMode.Home.ChooseDrugVM ChooseDrugViewModel
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.Home.ChooseDrugVM>();
            }
        }

        public ConsultRecordViewModel ConsultRecordVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<ConsultRecordViewModel>();
            }
        }

        public ConsultDetailsViewModel ConsultDetailsVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<ConsultDetailsViewModel>();
            }
        }

        public ChooseReasonVM ChooseReason
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<ChooseReasonVM>();
            }
        }

        /// <summary>
        /// 费用催缴
        /// </summary>
        public ReminderOfArrearsViewModel PayVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<ReminderOfArrearsViewModel>();
            }
        }

        /// <summary>
        /// 选中药品管理视图模型
        /// </summary>
        public LORVETRO.UI.View.ViewMode.DTP.SelectedDrugsViewModel SelectedDrugsVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.DTP.SelectedDrugsViewModel>();
            }
        }

        /// <summary>
        /// 国际处方
        /// </summary>
        public ForeignPrescriptionViewModel ForeignPrescriptionVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<ForeignPrescriptionViewModel>();
            }
        }

        /// <summary>
        /// 湖南医保首页
        /// </summary>
        public LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance.HuNanYBHomeViewModel HuNanYBHomeVM
        {
            get
            {
                return CommonServiceLocator.ServiceLocator.Current.GetInstance<LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance.HuNanYBHomeViewModel>();
            }
        }
    }
}
