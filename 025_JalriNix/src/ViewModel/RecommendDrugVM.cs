#region
// 工程名：JalriNix
// 文件名:RecommendDrugVM.cs
// 文件描述:药历vm
#endregion
#region using

using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight.Threading;
using LORVETRO.UI.View;
using GalaSoft.MvvmLight.Messaging;
using SyreTia.Log;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.View.Views.Home;
#endregion

namespace JalriNix.ViewModel
{
    public class RecommendDrugVM : ViewModelBase
    {
        #region 命令
        /// <summary>
        /// HomeCommand
        /// </summary>
        private RelayCommand _hoemCommand;
        /// <summary>
        /// 首页命令
        /// </summary>
        public RelayCommand HomeCommand
        {
            get
            {
                // The command is created once on first access and cached. It jumps to page 1 and
                // re-slices the loaded records without a new fetch.
                return _hoemCommand ?? (_hoemCommand = new RelayCommand(() =>
                {
                    if (data != null)
                    {
                        data.SetCurrentPage(1);
                        data.GetPageRecords();
                    }
                }));
            }
        }

        private RelayCommand _prevCommand;
        /// <summary>
        /// 上一页命令
        /// </summary>
        public RelayCommand PrevCommand
        {
            get
            {
                return _prevCommand ?? (_prevCommand = new RelayCommand(() =>
                {
                    if (data != null)
                    {
                        // Paging stops at page 1, and moving pages only re-slices the loaded
                        // records; nothing is fetched again.
                        if (data.GetCurrentPage()  <= 1)
                            return;
                        data.SetCurrentPage(data.GetCurrentPage() - 1);
                        data.GetPageRecords();
                    }
                }));
            }
        }

        private RelayCommand _nextCommand;
        /// <summary>
        /// 下一页命令
        /// </summary>
        public RelayCommand NextCommand
        {
            get
            {
                return _nextCommand ?? (_nextCommand = new RelayCommand(() =>
                {
                    if (data != null)
                    {
                        // Example: with TotalPage 3 and CurrentPage 3, nothing happens; from page
                        // 2 it moves to page 3, which starts at record 13.
                        if (data.GetCurrentPage() >= data.GetTotalPage())
                            return;
                        data.SetCurrentPage(data.GetCurrentPage() + 1);
                        data.GetPageRecords();
                    }
                }));
            }
        }
        /// <summary>
        /// LoadCommand
        /// </summary>
        public RelayCommand<int> LoadCommand { get; private set; }
        /// <summary>
        /// UnloadCommand
        /// </summary>
        public RelayCommand UnloadCommand { get; private set; }
        /// <summary>
        /// ShowPrescriptionCommand
        /// </summary>
        public RelayCommand<RecommendDrugItem> ShowPrescriptionCommand { get; private set; }
        /// <summary>
        /// SearchCommand
        /// </summary>
        public RelayCommand<int> SearchCommand { get; private set; }


        /// <summary>
        /// This command selects the manager for a business type without loading any records.
        /// </summary>
        public RelayCommand<int> InitCommand { get; private set; }
        #endregion

        #region 绑定项
        /// <summary>
        /// busiType chooses the manager in GetData: 0 for recommendation records, 1 for drug
        /// registrations and 2 for ThirdPartyRecordManager.
        /// </summary>
        private int BusiType = 0;
        public int busiType
        {
            get { return BusiType; }
            set
            {
                BusiType = value;
                RaisePropertyChanged("busiType");
            }
        }

        /// <summary>
        /// recordType goes to the manager under the "type" key; DrugRecommendRecordManager passes
        /// it to its query.
        /// </summary>
        private int RecordType = 0;
        public int recordType
        {
            get { return RecordType; }
            set
            {
                RecordType = value;
                RaisePropertyChanged("recordType");
            }
        }
        /// <summary>
        /// The dates are sent unchanged under "StartDate" and "EndDate";
        /// DrugsRegistrationRecordManager appends the day's start and end times.
        /// </summary>
        private string StartDate;
        public string startDate
        {
            get { return StartDate; }
            set
            {
                StartDate = value;
                RaisePropertyChanged("startDate");
            }
        }

        private string EndDate;
        public string endDate
        {
            get { return EndDate; }
            set
            {
                EndDate = value;
                RaisePropertyChanged("endDate");
            }
        }

        /// <summary>
        /// This is the manager currently shown. GetData reassigns it on each search or init, and
        /// the change notification lets bindings switch to that manager's PageRecords.
        /// </summary>
        private IPrescriptionRecordManager Data;

        public IPrescriptionRecordManager data
        {
            get { return Data; }
            set
            {
                Data = value;
                RaisePropertyChanged("data");
            }
        }

        #endregion

        #region  持有数据
        /// <summary>
        /// Managers are kept one per busiType, created on first use and reused afterwards, so
        /// switching types keeps each manager's loaded records and page.
        /// </summary>
        Dictionary<int, IPrescriptionRecordManager> managers = new Dictionary<int, IPrescriptionRecordManager>();
        #endregion

        #region 构造方法
        public RecommendDrugVM()
        {


            LoadCommand = new RelayCommand<int>(OnLoad);
            UnloadCommand = new RelayCommand(OnUnLoad);
            ShowPrescriptionCommand = new RelayCommand<RecommendDrugItem>(ShowPrescription);
            SearchCommand = new RelayCommand<int>(SearchRecord);
            InitCommand = new RelayCommand<int>(OnInit);

            // When the third-party checking window closes, records are fetched again with the
            // current recordType and dates, so statuses refresh.
            Messenger.Default.Register<object>(this, "ThirdPrescriptionCheckingWindowClose", (o) =>
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("RecommendDrugVM 刷新业务状态", 0);
                GetRecords(recordType);
            });

            // An unaudited-prescription request is handled at once when the page is loaded with
            // busiType 0 or 1. Otherwise a pending flag makes the next OnLoad handle it instead of
            // the default load. SyncRoot keeps this check-and-set from interleaving with OnLoad.
            Messenger.Default.Register<Object>(this, "GetUnauditedPrescriptions", obj =>
            {
                lock (SyncRoot)
                {
                    PelveNo.Instance.WriteLog($"RecommendDrugVM IsOnPrescriptinRecordPageAndLoaded() = {IsOnPrescriptinRecordPageAndLoaded()}", 0);
                    if (IsOnPrescriptinRecordPageAndLoaded())
                    {
                        GetUnauditedPrescriptions();
                        IsGetUnauditedPrescriptions = false;
                    }
                    else
                    {
                        IsGetUnauditedPrescriptions = true;
                    }
                }
            });
        }

        private void OnLoad(int type)
        {

            lock (SyncRoot)
            {
                PelveNo.Instance.WriteLog($"GetUnauditedPrescriptions OnLoad IsGetUnauditedPrescriptions=${IsGetUnauditedPrescriptions}", 0);
                // IsLoad is set inside the lock, so requests handled after this point see the page
                // as loaded.
                IsLoad = true;
                // A pending request replaces the default load and is cleared, so it runs only
                // once.
                if (IsGetUnauditedPrescriptions)
                {
                    IsGetUnauditedPrescriptions = false;
                    GetUnauditedPrescriptions();
                }
                else
                GetDefaultPrescription(type);
            }
        }

        private void GetDefaultPrescription(int type)
        {
            // The default view uses the given business type, recordType 0 and whatever dates are
            // currently set.
            busiType = type;
            recordType = 0;
            GetRecords(recordType);
        }

        private void GetUnauditedPrescriptions()
        {
            // This switches to busiType 0 and recordType 1 and takes the date range from
            // UnauditedPrescriptionPromptDmn as yyyy-MM-dd; SearchRecord(-1) then keeps recordType
            // 1.
            busiType = 0;
            recordType = 1;
            startDate = UnauditedPrescriptionPromptDmn.Instance.GetUnauditedPrescriptionStartTime().ToString("yyyy-MM-dd");
            endDate = UnauditedPrescriptionPromptDmn.Instance.GetUnauditedPrescriptionEndTime().ToString("yyyy-MM-dd");
            SearchRecord(-1);
        }

        public IPrescriptionRecordManager GetData()
        {
            IPrescriptionRecordManager manager = null;
            // Only busiType 0, 1 and 2 create a manager. Any other value gives null, which is also
            // stored under that key, and callers check data for null.
            if (!managers.TryGetValue(busiType, out manager))
            {
                if (busiType == 0)
                    manager = new DrugRecommendRecordManager();
                else if (busiType == 1)
                {
                    manager = new DrugsRegistrationRecordManager();
                }
                else if (busiType == 2)
                {
                    manager = new ThirdPartyRecordManager();
                }

                managers.Remove(busiType);
                managers.Add(busiType, manager);
            }
            return manager;

        }

        /// <summary>
        /// 离开加载
        /// </summary>
        private void OnUnLoad()
        {
            // After unload, GetUnauditedPrescriptions messages set the pending flag instead of
            // loading.
            IsLoad = false;
        }

        private void OnInit(int type)
        {
            busiType = type;
            recordType = 0;
            data = GetData();

        }

        /// <summary>
        /// 显示处方
        /// </summary>
        /// <param name="recommendDrugItem"></param>
        private void ShowPrescription(RecommendDrugItem recommendDrugItem)
        {
            if (data != null)
            {

                // The view model only delegates; the manager checks the item and sends the
                // ShowPrescription message.
                data.ShowPrescription(recommendDrugItem);

            }


        }

        private void SearchRecord(int newRecordType)
        {
            //搜索指定类型的推药记录，newRecordType = -1时，试用当前的类型
            int recordType = newRecordType >= 0 ? newRecordType : this.recordType;

            data = GetData();
            if (data != null)
            {
                // The page is reset to 1 of 1 before the fetch; both shown managers reset it again
                // inside GetRecords.
                data.SetCurrentPage(1);
                data.SetTotalPage(1);
                Dictionary<string, string> pars = new Dictionary<string, string>();
                pars.Add("type", recordType.ToString());
                pars.Add("storeId", RequestCachData.Instance.storeID);
                pars.Add("StartDate", startDate);
                pars.Add("EndDate", endDate);

                data.GetRecords(pars);

            }
            else
            {

                SyreTia.Log.PelveNo.Instance.WriteLog("RecommendDrugVM SearchRecord data==null", 0);
            }

        }
        /// <summary>
        /// 根据记录类型获取记录
        /// </summary>
        /// <param name="type"></param>
        private void GetRecords(int type)
        {

            // This sends the same request as SearchRecord, but it uses the type argument directly
            // and does not reset the page here.
            data = GetData();
            if (data != null)
            {
                Dictionary<string, string> pars = new Dictionary<string, string>();
                pars.Add("type", type.ToString());
                pars.Add("storeId", RequestCachData.Instance.storeID);
                pars.Add("StartDate", startDate);
                pars.Add("EndDate", endDate);

                data.GetRecords(pars);

            }

        }

        /// <summary>
        /// SyncRoot is static, so one lock is shared by every RecommendDrugVM instance, while the
        /// flags it guards belong to each instance.
        /// </summary>
        static object SyncRoot = new Object();
        /// <summary>
        /// This flag is set when an unaudited request arrives while the page is not ready, and
        /// OnLoad consumes it.
        /// </summary>
        private bool IsGetUnauditedPrescriptions;
        private bool IsLoad;

        bool IsOnPrescriptinRecordPageAndLoaded()
        {
            // Only business types 0 and 1 count as ready; with busiType 2, or while the page is
            // unloaded, requests are deferred.
            if (IsLoad && (busiType == 0 || busiType == 1))
                return true;

            return false;
        }
        #endregion
    }
}
