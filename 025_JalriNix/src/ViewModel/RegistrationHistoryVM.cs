/*
 * Loads one store's registration history over HTTP and shows it four rows per page. Load reads the
 * store ID and base URL from configuration, creates the visible Items collection and queries
 * today. GetData fetches and parses the JSON reply into AllItems, sets ItemsCount and TotalPage,
 * and returns to page 1. GetPageData copies the current page's slice of AllItems into Items on the
 * UI thread and masks card numbers as it goes. The paging commands move CurrentPage within
 * 1..TotalPage and then refill the slice.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;

namespace JalriNix.ViewModel
{
    public class RegistrationHistoryVM : ViewModelBase
    {
        #region 属性绑定

        /// <summary>
        /// Backing list for the bound page slice. It must exist before GetPageData runs, because
        /// that method clears and fills it rather than replacing it; Load creates it.
        /// </summary>
        private ObservableCollection <RegistrationHistoryItem> items;
        /// <summary>
        /// Full result of the last successful query. Pages are cut from it, and each fetch replaces
        /// it rather than clearing it.
        /// </summary>
        private ObservableCollection<RegistrationHistoryItem> allItems;
        public ObservableCollection<RegistrationHistoryItem> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
                this.RaisePropertyChanged(() => this.Items);
            }
        }

        private ObservableCollection<RegistrationHistoryItem> AllItems
        {
            get
            {
                return allItems;
            }
            set
            {
                allItems = value;
                this.RaisePropertyChanged(() => this.AllItems);
            }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get
            {
                return totalPage;
            }
            set
            {
                totalPage = value;
                this.RaisePropertyChanged(() => this.TotalPage);
            }
        }

        /// <summary>
        /// 当前页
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
                this.RaisePropertyChanged(() => this.CurrentPage);
            }
        }

        /// <summary>
        /// 数据总条数
        /// </summary>
        private int itemsCount;
        public int ItemsCount
        {
            get
            {
                return itemsCount;
            }
            set
            {
                itemsCount = value;
                this.RaisePropertyChanged(() => this.ItemsCount);
            }
        }
        #endregion

        /// <summary>
        /// 药店ID
        /// </summary>
        public string storeId;

        /// <summary>
        /// 访问URLs
        /// </summary>
        public string baseUrl;

        /// <summary>
        /// 请求HTTP
        /// </summary>
        private HttpWebRequest webRequest;
        /// <summary>
        /// 加载
        /// </summary>        
        private RelayCommand load;
        /// <summary>
        /// Builds the query context and a fresh Items collection, then asks for today only: curTime
        /// is midnight today, and GetData widens the end to 23:59:59 of the same day.
        /// </summary>
        public RelayCommand Load
        {
            get
            {
                return load ?? (load = new RelayCommand(() =>
                {
                    storeId = AppConfigSetting.GetValue("storeID");
                    baseUrl = AppNetConfigSetting.GetValue("Registration");
                    Items = new ObservableCollection<RegistrationHistoryItem>();

                    DateTime curTime = DateTime.Now.Date;
                    GetData(curTime, curTime);
                }));
            }
        }

        /// <summary>
        /// 上一页
        /// </summary>
        private RelayCommand prevCommand;

        /// <summary>
        /// Steps back one page unless already on page 1, then refreshes the slice.
        /// </summary>
        public RelayCommand PrevCommand
        {
            get
            {
                return prevCommand ?? (prevCommand = new RelayCommand(() =>
                {
                    if (currentPage > 1)
                    {
                        CurrentPage--;
                        GetPageData();
                    }
                }));
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        private RelayCommand nextCommand;

        /// <summary>
        /// Advances only while CurrentPage is below TotalPage. With 9 rows there are 3 pages, so a
        /// press on page 3 is ignored.
        /// </summary>
        public RelayCommand NextCommand
        {
            get
            {
                return nextCommand ?? (nextCommand = new RelayCommand(() =>
                {
                    if (currentPage < totalPage)
                    {
                        CurrentPage++;
                        GetPageData();
                    }
                }));
            }
        }

        /// <summary>
        /// 首页
        /// </summary>
        private RelayCommand firstCommand;

        /// <summary>
        /// Always jumps to page 1 and refills, even when already there.
        /// </summary>
        public RelayCommand FirstCommand
        {
            get
            {
                return firstCommand ?? (firstCommand = new RelayCommand(() =>
                {
                    CurrentPage = 1;
                    GetPageData();
                }));
            }
        }
        #region Method

        /// <summary>
        /// 总页数
        /// </summary>
        private int totalPage = 0;
        /// <summary>
        /// 当前页
        /// </summary>
        private int currentPage = 0;
        /// <summary>
        /// 每页数量
        /// </summary>
        private int pageCount = 4;
        /// <summary>
        /// 获取数据
        /// </summary>
        public void GetData(DateTime start, DateTime end)
        {
            // An end earlier than start returns at once, leaving every list and counter as it was.
            int result = DateTime.Compare(end, start);
            if (result < 0)
            {
                return;
            }
            else
            {
                // Moves the end to the last second of its day (86399 = 24 * 60 * 60 - 1), so a
                // midnight end covers that whole day.
                end = end.AddSeconds(86399);
            }
            try
            {
                // Dates go in as yyyy-MM-dd HH:mm:ss text, so a single-day query spans 00:00:00 to
                // 23:59:59.
                string url = baseUrl+"?storeId="+storeId+"&startdate="+start.ToString("yyyy-MM-dd HH:mm:ss") + "&enddate="+end.ToString("yyyy-MM-dd HH:mm:ss");
                this.webRequest = WebRequest.Create(url) as HttpWebRequest;
                this.webRequest.ContentType = "application/x-www-form-urlencoded";
                this.webRequest.Method = "GET";
                // The request is synchronous, so the calling thread blocks until the reply is
                // read. The 3000 ms limit applies to stream reads and writes, not to GetResponse
                // itself.
                this.webRequest.ReadWriteTimeout = 3000;
                string retString;
                using (WebResponse myResponse = this.webRequest.GetResponse())
                using (Stream myResponseStream = myResponse.GetResponseStream())
                using (StreamReader myStreamReader = new StreamReader(myResponseStream))
                {
                    retString = myStreamReader.ReadToEnd();
                }
                RegistrationResponse myDeserializedObjList = new RegistrationResponse();
                // DeserializeAnonymousType uses the instance only as a type template; the parsed
                // object replaces it.
                myDeserializedObjList = (RegistrationResponse)Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(retString, myDeserializedObjList);
                // resultCode 0 means success. A count of zero or less installs an empty list,
                // whatever result holds.
                if (myDeserializedObjList.resultCode == 0)
                {
                    if(myDeserializedObjList.count > 0)
                        AllItems = myDeserializedObjList.result;
                    else
                        AllItems = new ObservableCollection<RegistrationHistoryItem>();
                }
                else
                {
                    // Failure codes and exceptions both return early, so AllItems, the counts and
                    // the current page keep their previous values.
                    App.OSSLog.Error(string.Format("获取登记列表失败 resultCode={0},sss.msg={1}", myDeserializedObjList.resultCode,myDeserializedObjList.msg));
                    return;
                }
            }
            catch (Exception)
            {
                App.OSSLog.Error(string.Format("获取登记列表失败{0}", -1));
                return;
            }
            // ItemsCount comes from the list itself, not the reply's count field. Pages round up:
            // 9 rows give 9 % 4 = 1, so 9 / 4 + 1 = 3 pages; 8 rows give 2; 0 rows still report 1
            // page.
            ItemsCount = allItems.Count;
            if ((ItemsCount % pageCount) > 0)
                TotalPage = (ItemsCount / pageCount) + 1;
            else
                TotalPage = ItemsCount == 0 ? 1 : (ItemsCount / pageCount);
            // Every successful fetch returns to the first page.
            CurrentPage = 1;
            GetPageData();
        }

        /// <summary>
        /// Computes the slice for CurrentPage: start = (CurrentPage - 1) * 4, and count is the
        /// smaller of 4 and the rows left. On page 3 with 9 rows, start is 8 and count is 1.
        /// </summary>
        public void GetPageData()
        {
            int count = 0;
            int start = (currentPage - 1) * pageCount;
            if ((ItemsCount - start) < pageCount)
                count = ItemsCount - start;
            else
                count = pageCount;

            // The collection change is posted to the UI thread, or run directly if already there.
            // This keeps a call from a worker thread from touching the bound collection. start and
            // count are fixed before posting.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                items.Clear();
                for (int i = 0; i < count; i++)
                {
                    RegistrationHistoryItem data = allItems[start + i];
                    // Masking rewrites the shared item in AllItems, so the masked value persists
                    // across page changes. Repeating it leaves the value unchanged, because the
                    // 18-character result keeps the same first six and last four characters. For
                    // example, a 16-digit number keeps its first 6 and last 4 digits with 8
                    // asterisks between them.
                    if (data.cardNum.Length >= 10)
                    {
                        string leftStr = data.cardNum.Substring(0, 6);
                        string rightStr = data.cardNum.Substring(data.cardNum.Length - 4, 4);
                        data.cardNum = leftStr + "********" + rightStr;
                    }
                    Items.Add(data);
                }
            });
        }

        #endregion
    }

    /// <summary>
    /// Shape of the JSON reply; GetData reads resultCode, msg, count and result.
    /// </summary>
    public class RegistrationResponse
    {
        [Newtonsoft.Json.JsonProperty("count")]
        public int count;
        [Newtonsoft.Json.JsonProperty("msg")]
        public string msg;
        [Newtonsoft.Json.JsonProperty("result")]
        public ObservableCollection<RegistrationHistoryItem> result;
        [Newtonsoft.Json.JsonProperty("resultCode")]
        public int resultCode;
    }

    /// <summary>
    /// One registration row, filled by Json.NET from the reply's result array. cardNum is
    /// overwritten with a masked form once the row is shown.
    /// </summary>
    public class RegistrationHistoryItem 
    { 
        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty("createTime")]
        public DateTime createTime { get; set; }

        /// <summary>
        /// 登记途径
        /// </summary>
        [JsonProperty("source")]
        public int source { get; set; }

        /// <summary>
        /// 卡类型
        /// </summary>
        [JsonProperty("cardName")]
        public string cardName { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [JsonProperty("cnName")]
        public string cnName { get; set; }

        /// <summary>
        /// 卡号
        /// </summary>
        [JsonProperty("cardNum")]
        public string cardNum { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [JsonProperty("spec")]
        public string spec { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [JsonProperty("num")]
        public int num { get; set; }
    }
}
