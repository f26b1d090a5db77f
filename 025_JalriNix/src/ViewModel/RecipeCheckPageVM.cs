/*
 * Drives a paged list of pharmacists. The full list lives in the shared DoctorDmn store,
 * per-category lists are cached in classDrugs and built on demand, and currentDrugList points at
 * the cached list for the selected category. Loading the view fetches the chain pharmacist config,
 * fills the list (on a background task the first time) and starts a 30-second timer. Each tick
 * merges online status from OnLinePharmacist, adds newly reported pharmacists, moves reported ones
 * to the front and redraws the page. Page commands call GetPageDrug, which slices currentDrugList
 * and loads avatars in the background. Status merges run under ReadWriteLock's write lock.
 */
using SyreTia.Log;
using LORVETRO.Device.VideoSdk;
using DradaRio;
using DradaRio.Doctor;
using DradaRio.Service;
using DradaRio.Store;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using JalriNix.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries;


namespace JalriNix.ViewModel
{
    public class RecipeCheckPageVM : ViewModelBase
    {
        #region properties and commands

        #region RelayCommand

        private RelayCommand _hoemCommand;

        public RelayCommand HomeCommand
        {
            get
            {
                // Created once and reused; it jumps to the first page without fetching status
                // again.
                return _hoemCommand ?? (_hoemCommand = new RelayCommand(() =>
                {
                    CurrentPage = 1;
                    GetPageDrug();
                }));
            }
        }

        private RelayCommand _prevCommand;

        public RelayCommand PrevCommand
        {
            get
            {
                return _prevCommand ?? (_prevCommand = new RelayCommand(() =>
                {
                    // Keeps CurrentPage from going below 1 through this command.
                    if (CurrentPage <= 1)
                    {
                        return;
                    }
                    CurrentPage--;
                    GetPageDrug();
                }));
            }
        }

        private RelayCommand _nextCommand;

        public RelayCommand NextCommand
        {
            get
            {
                return _nextCommand ?? (_nextCommand = new RelayCommand(() =>
                {
                    // Stops at TotalPage, which is recomputed after every status merge, so the
                    // bound follows the current list size.
                    if (CurrentPage >= TotalPage)
                    {
                        return;
                    }
                    CurrentPage++;
                    GetPageDrug();
                }));
            }
        }

        private RelayCommand _refreshCommand;

        public RelayCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new RelayCommand(() =>
                {
                    // Clicks within 4 seconds of the last accepted refresh do nothing;
                    // lastRefrshTime starts at DateTime.MinValue, so the first click passes.
                    if ((DateTime.Now - lastRefrshTime).TotalSeconds < 4)
                    {
                    }
                    else
                    {
                        lastRefrshTime = DateTime.Now;
                        // Status is merged before paging so the reordered list is what gets
                        // sliced; the page goes back to 1 because the order may have changed.
                        GetOnlineDrugStatus();
                        CurrentPage = 1;
                        GetPageDrug();
                    }
                }));
            }
        }

        private RelayCommand<APPMWebService.DiseaseClassify> _switchDiseaseCommand;

        public RelayCommand<APPMWebService.DiseaseClassify> SwitchDiseaseCommand
        {
            get
            {
                return _switchDiseaseCommand ?? (_switchDiseaseCommand = new RelayCommand<APPMWebService.DiseaseClassify>((APPMWebService.DiseaseClassify d) =>
                {
                    // The id is stored even when no list exists, so a later RebuildClassDrugs
                    // rebuilds this category.
                    currentTitleId = d.id;
                    if (drugList == null)
                    {
                        NoDoctor = true;
                        return;
                    }
                    CurrentPage = TotalPage = 1;
                    NoDoctor = false;
                    // Category lists are built on first use and cached: id 0 gets a copy of the
                    // whole list, and other ids get the pharmacists whose titleId matches. An
                    // entry set back to null by RebuildClassDrugs is rebuilt here the next time it
                    // is selected.
                    if (classDrugs[currentTitleId] == null)
                    {
                        if (currentTitleId == 0)
                            classDrugs[currentTitleId] = new List<DoctorInfo>(drugList);
                        else
                            classDrugs[currentTitleId] = drugList.FindAll((DoctorInfo dr) => dr.titleId == currentTitleId);
                    }
                    // currentDrugList shares the cached list instance, so later sorting and status
                    // changes also change the cache.
                    currentDrugList = classDrugs[currentTitleId];
                    GetOnlineDrugStatus();
                    // An empty category shows the no-pharmacist state with one page and skips
                    // paging.
                    if (currentDrugList == null || currentDrugList.Count == 0)
                    {
                        TotalPage = 1;
                        NoDoctor = true;
                        return;
                    }
                    
                    // Rounds up so a partial page counts: 13 pharmacists at 6 per page gives
                    // ceil(2.17) = 3 pages.
                    TotalPage = (int)Math.Ceiling((double)currentDrugList.Count / perPageCount);
                    GetPageDrug();

                }));
            }
        }

        private RelayCommand _loadedCommand;

        /// <summary>
        /// 获取药师列表并显示
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get
            {
                return _loadedCommand ?? (_loadedCommand = new RelayCommand(() =>
                {
                    // The config is fetched again on every load, before the list is shown.
                    GetPharmacistConfig();
                    if (isFirstIn)
                    {
                        isFirstIn = false;
                        // The first load runs Init off the UI thread; GetPageDrug marshals its
                        // collection changes back to the UI dispatcher.
                        Task.Factory.StartNew(Init);
                    }
                    else
                    {
                        // Later loads keep the existing lists and only reset the selected index,
                        // merge status and redraw.
                        SelectedIndex = 0;
                        GetOnlineDrugStatus();
                        GetPageDrug();
                    }
                    // Started on each load and stopped by UnloadedCommand.
                    refreshDrugTimer.Start();
                }));
            }
        }

        private RelayCommand _unloadedCommand;

        /// <summary>
        /// 关闭定时刷新药师状态资格
        /// </summary>
        public RelayCommand UnloadedCommand
        {
            get
            {
                return _unloadedCommand ?? (_unloadedCommand = new RelayCommand(() =>
                {
                    refreshDrugTimer.Stop();
                }));
            }
        }

        private int _currentPage = 1;

        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                _currentPage = value;
                RaisePropertyChanged("CurrentPage");
            }
        }
        private int _totalPage = 1;

        public int TotalPage
        {
            get
            {
                return _totalPage;
            }
            set
            {
                _totalPage = value;
                RaisePropertyChanged("TotalPage");
            }
        }
        private bool _noDoctor;

        public bool NoDoctor
        {
            get
            {
                return _noDoctor;
            }
            set
            {
                _noDoctor = value;
                RaisePropertyChanged("NoDoctor");
            }
        }

        private int _selectedIndex;

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Backed by the DoctorDmn singleton, so each instance reads and writes one shared list;
        /// AddNewDoctorToList appends to it in place.
        /// </summary>
        private List<DoctorInfo> drugList
        {
            get
            {
                return DoctorDmn.Instance.drugList;
            }
            set
            {
                DoctorDmn.Instance.drugList = value;
                RaisePropertyChanged(() => drugList);
            }
        }

        private List<DoctorInfo> _currentDrugList;

        /// <summary>
        /// Refers to one of the classDrugs entries, not a copy; it is null until Init,
        /// RebuildClassDrugs or a category switch assigns it.
        /// </summary>
        private List<DoctorInfo> currentDrugList
        {
            get
            {
                return _currentDrugList;
            }
            set
            {
                _currentDrugList = value;
            }
        }

        public ObservableCollection<APPMWebService.DiseaseClassify> Diseases { get; set; }

        public ObservableCollection<DoctorInfo> Drugs { get; set; }

        #endregion
        #endregion

        #region construntor and intitial

        /// <summary>
        /// Taken as a write lock around each status merge; it is public, so outside code can
        /// coordinate with those merges.
        /// </summary>
        public  ReaderWriterLockSlim ReadWriteLock = new ReaderWriterLockSlim();
        /// <summary>
        /// 微问诊执业中、西药师数量
        /// </summary>
        private int onLineDoctorCount = 0;
        /// <summary>
        /// GetChainPharmacist fills this field with chain entries of status 0 and the next field
        /// with entries of status 1; both keep their old values when the call fails or returns no
        /// entries.
        /// </summary>
        private List<DoctorStatus> chainInfoList2 = null;
        private List<DoctorStatus> chainInfoList3 = null;

        public RecipeCheckPageVM()
        {
            // Wide screens show six pharmacists per page and narrower ones four.
            if (SystemParameters.PrimaryScreenWidth >= 1366)
                perPageCount = 6;
            else
                perPageCount = 4;
            isFirstIn = true;
            refreshDrugTimer = new System.Windows.Threading.DispatcherTimer();
            // With 30-second ticks, the 20-tick and 720-tick cycles in RefreshTimerTick are 10
            // minutes and 6 hours.
            refreshDrugTimer.Interval = TimeSpan.FromSeconds(30);
            refreshDrugTimer.Tick += new EventHandler(RefreshTimerTick);
            // The list is fetched from the constructor; Init fetches again only if drugList is
            // still null when it runs.
            Task.Factory.StartNew(GetDrugInfo);
            Drugs = new ObservableCollection<DoctorInfo>();
            Diseases = new ObservableCollection<APPMWebService.DiseaseClassify>();
            Diseases.Add(new APPMWebService.DiseaseClassify { id = 0, name = "全部药师", remark = "展示全部药师列表" });
            Diseases.Add(new APPMWebService.DiseaseClassify { id = 2, name = "执业西药师", remark = "西药用药咨询，处方审方" });
            Diseases.Add(new APPMWebService.DiseaseClassify { id = 1, name = "执业中药师", remark = "中药用药咨询，处方审方" });
            // Keys 0, 1 and 2 match the Diseases ids; a null value marks a category list that has
            // not been built yet.
            classDrugs = new Dictionary<int, List<DoctorInfo>>();
            classDrugs.Add(0, null);
            classDrugs.Add(1, null);
            classDrugs.Add(2, null);
        }

        private System.Windows.Threading.DispatcherTimer refreshDrugTimer;

        private int currentTitleId;

        /// <summary>
        /// DispatcherTimer raises Tick on the dispatcher it was created with, so these service
        /// calls run there one after another.
        /// </summary>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            // While the last fetch has failed, each tick only retries it; the category cache is
            // rebuilt once a retry succeeds.
            if (needReloadDrug)
            {
                GetDrugInfo();
                if (!needReloadDrug)
                    RebuildClassDrugs();
                return;
            }
            // On multiples of 20 below 720 only busy counts and grades are refreshed, with no
            // status merge. At 720, which is also a multiple of 20, everything is fetched again
            // and the counter restarts. All other ticks merge status and redraw.
            if ((++refreshCount) % 20 == 0)
            {
                if (refreshCount < 720)
                    UpdateDrugInfo();
                else
                {
                    refreshCount = 0;
                    GetDrugInfo();
                    GetPharmacistConfig();
                    RebuildClassDrugs();
                    GetOnlineDrugStatus();
                    GetPageDrug();
                }
            }
            else
            {
                GetOnlineDrugStatus();
                GetPageDrug();
            }
        }

        /// <summary>
        /// 第一次加载数据
        /// </summary>
        private void Init()
        {
            // Fetches synchronously if the constructor's background fetch has not filled the list
            // yet; if both fail the view stays empty.
            if (drugList == null)
                GetDrugInfo();
            if (drugList == null)
            {
                return;
            }
            // Reuses the existing list object for id 0 when present, so references to it stay
            // valid.
            if (classDrugs[0] == null)
                classDrugs[0] = new List<DoctorInfo>();
            else
                classDrugs[0].Clear();
            classDrugs[0].AddRange(drugList);
            currentDrugList = classDrugs[0];
            TotalPage = (int)Math.Ceiling((double)currentDrugList.Count / perPageCount);
            GetOnlineDrugStatus();
            GetPageDrug();
        }

        private void RebuildClassDrugs()
        {
            // Loops over a copy of the keys so values can be assigned inside the loop.
            foreach (var key in classDrugs.Keys.ToList())
                classDrugs[key] = null;
            if (drugList == null)
                return;
            // Only the selected category is rebuilt; the others stay null until
            // SwitchDiseaseCommand rebuilds them on selection.
            if (currentTitleId == 0)
                classDrugs[currentTitleId] = new List<DoctorInfo>(drugList);
            else
                classDrugs[currentTitleId] = drugList.FindAll((DoctorInfo dr) => dr.titleId == currentTitleId);
            currentDrugList = classDrugs[currentTitleId];
        }

       

        private void GetOnlineDrugStatus()
        {
            try
            {
                // Status and order changes to the lists happen inside the lock, and finally
                // releases it even if the merge throws.
                ReadWriteLock.EnterWriteLock();
                GetOnlinePharStatus();
               
                
            }
            finally
            {
                ReadWriteLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// 获取在线药师列表：微问诊在线药师与连锁+微问诊药师列表融合
        /// </summary>
        private void GetOnlinePharStatus()
        {
            // A negative result means neither source answered; the lists keep their previous
            // statuses and order.
            int ret = JalriNix.Common.OnLinePharmacist.Instance.GetChainAndWWZPharmacistStatus(null);
            if (ret < 0)
            {
                PelveNo.Instance.WriteLog("RecipeCheckPageVM 获取微问诊药师状态失败,且获取连锁药师状态失败", SyreTia.Log.PelveNoTypeEnum.IOS);
                return;
            }
            List<DoctorStatus> infoList = JalriNix.Common.OnLinePharmacist.Instance.AllPharmacistStatus;
            if (onLineDoctorCount != infoList.Count)
            {
                PelveNo.Instance.WriteLog("RecipeCheckPageVM onLineDoctorCount!=infoList.Count 有药师上线或下线", PelveNoTypeEnum.IOS);
            }
            // Kept only so a change in the number of reported pharmacists between merges is
            // logged.
            onLineDoctorCount = infoList.Count;
            try
            {
                // Every pharmacist in the current category is set to status 2 first, so only those
                // in infoList get a different status back from SortDoctorList.
                foreach (var drug in currentDrugList)
                {
                    drug.status = 2;
                }
                List<string> newDoctors = new List<string>();
                // Accounts reported online but missing from the shared list are collected so their
                // details can be fetched in one call.
                foreach (DoctorStatus oinfo in infoList)
                {
                    if (null == drugList.Find(d => oinfo.account == d.account))
                    {
                        newDoctors.Add(oinfo.account);
                        PelveNo.Instance.WriteLog("RecipeCheckPageVM NewDoctor.account=" + oinfo.account, PelveNoTypeEnum.IOS);

                    }
                }
                if (newDoctors.Count > 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("RecipeCheckPageVM newDoctors.Count={0}", newDoctors.Count), PelveNoTypeEnum.IOS);
                    List<DoctorInfo> dis = null;
                    // On failure the method returns, but finally still sorts and recomputes the
                    // page count.
                    int rtv = DradaRio.Service.APPMWebService.Instance.GetDoctorsDetails<DoctorInfo>(newDoctors, ref dis);
                    if (rtv != 0 || dis == null)
                    {
                        PelveNo.Instance.WriteLog(string.Format("RecipeCheckPageVM 获取多个医生详情失败:{0}", rtv), PelveNoTypeEnum.IOS);
                        return;
                    }
                    AddNewDoctorToList(dis);
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("RecipeCheckPageVM newDoctors.Count={0}", newDoctors.Count), PelveNoTypeEnum.IOS);
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("RecipeCheckPageVM GetOnlinePharStatus （更新医生状态）", ex, PelveNoTypeEnum.IOS);
            }
            finally
            {
                // Runs after success, the early return or a caught exception, so the reset
                // statuses are followed by a sort whenever a current list exists.
                if (currentDrugList != null)
                {
                    SortDoctorList(infoList);
                    TotalPage = (int)Math.Ceiling((double)currentDrugList.Count / perPageCount);
                }
            }
        }


        /// <summary>
        /// 获取连锁药师状态列表
        /// </summary>
        /// <returns></returns>
        public bool GetChainPharmacist()
        {
            bool b = false;
            // Loads the config first if no successful fetch has been recorded.
            if (!StoreInfoDmn.Instance.IsGetChainPharmacistConfig)
            {
                GetPharmacistConfig();
            }
            if (StoreInfoDmn.Instance.IsShowChainPharmacis)
            {
                List<DoctorStatus> chainInfoList = null;
                // The chain status list comes from the GetWWZPharmacistStatus trade call; a
                // nonzero code returns false.
                int rtn = GetWWZPharmacistStatus(ref chainInfoList);
                if (rtn != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("RecipeCheckPageVM 获取连锁药师状态列表失败 1 ,{0}",rtn), PelveNoTypeEnum.IOS);
                    return b;
                }
                // Returns true only when at least one entry came back; a null or empty list logs
                // and returns false without changing the stored lists.
                if (chainInfoList != null && chainInfoList.Count > 0)
                {
                    chainInfoList2 = chainInfoList.FindAll(p => p.status == 0);
                    chainInfoList3 = chainInfoList.FindAll(p => p.status == 1);
                    
                    b = true;
                }
                else
                    PelveNo.Instance.WriteLog("RecipeCheckPageVM 获取连锁药师状态列表 1 ，没有连锁药师在线,chainInfoList1==null||chainInfoList1.count=0", PelveNoTypeEnum.IOS);
            }
            return b;
        }

        /// <summary>
        /// 获取连锁药师配置
        /// </summary>
        /// <returns></returns>
        private int GetPharmacistConfig()
        {
            // The flag and configs are cleared before the call, so a failed fetch leaves them
            // cleared and GetChainPharmacist fetches again.
            StoreInfoDmn.Instance.IsGetChainPharmacistConfig = false;
            StoreInfoDmn.Instance.PharmacistConfigs = null;
            ITradeInterface tradeSer = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
            LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam req = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam();
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<PharmacistConfigRsp>> rsp = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<PharmacistConfigRsp>>();
            try
            {
                tradeSer.ExcTrade<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam, LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<PharmacistConfigRsp>>>("APPMWebService", "GetPharmacistConfig", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.resultCode == 0)
                    {
                        StoreInfoDmn.Instance.IsGetChainPharmacistConfig = true;
                        StoreInfoDmn.Instance.PharmacistConfigs = rsp.result;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("RecipeCheckPageVM GetPharmacistConfig 获取连锁医生失status败 rsp.returnCode={0}", rsp.resultCode), PelveNoTypeEnum.IOS);
                    }
                    // Returns the service's code, -2 for a null response and -1 when the call
                    // throws.
                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("RecipeCheckPageVM GetPharmacistConfig 获取连锁医生status失败 rsp==null", PelveNoTypeEnum.IOS);
                    return -2;
                }

            }
            catch (Exception exc)
            {
                PelveNo.Instance.WriteLog("RecipeCheckPageVM GetPharmacistConfig 获取连锁医生status失败", exc, PelveNoTypeEnum.IOS);
                return -1;
            }
        }

        /// <summary>
        /// 获取问问诊药师在线状态
        /// </summary>
        /// <param name="doctorStatuses"></param>
        /// <returns></returns>
        private int GetWWZPharmacistStatus(ref List<DoctorStatus> doctorStatuses)
        {
            ITradeInterface tradeSer = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
            LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam req = new LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam();
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<DoctorStatus>> rsp = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<DoctorStatus>>();
            try
            {
                tradeSer.ExcTrade<LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam, LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<DoctorStatus>>>("APPMWebService", "GetWWZPharmacistStatus", req, ref rsp);
                if (rsp != null)
                {
                    if (rsp.resultCode == 0)
                    {
                        // The ref list is assigned only on resultCode 0; otherwise the caller's
                        // value is left as it was.
                        doctorStatuses = rsp.result;
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog(string.Format("RecipeCheckPageVM GetWWZPharmacistStatus 获取连锁医生失status败 rsp.returnCode={0}", rsp.resultCode), PelveNoTypeEnum.IOS);
                    }
                    return rsp.resultCode;
                }
                else
                {
                    PelveNo.Instance.WriteLog("RecipeCheckPageVM GetWWZPharmacistStatus 获取连锁医生status失败 rsp==null", PelveNoTypeEnum.IOS);
                    return -2;
                }

            }
            catch (Exception exc)
            {
                PelveNo.Instance.WriteLog("RecipeCheckPageVM GetWWZPharmacistStatus 获取连锁医生status失败", exc, PelveNoTypeEnum.IOS);
                return -1;
            }
        }

        private void AddNewDoctorToList(List<DoctorInfo> dis)
        {
            foreach (DoctorInfo di in dis)
            {
                // Appends to the shared list in place; category caches get the pharmacist only
                // where they are already built, because null entries are built later from
                // drugList.
                drugList.Add(di);
                if (classDrugs[0] != null)
                    AddDoctorToList(classDrugs[0], di);
                // ContainsKey skips titleIds outside the cache keys. With titleId 0 the id-0 list
                // is visited twice, and AddDoctorToList's replace-by-account keeps it to one
                // entry.
                if (classDrugs.ContainsKey(di.titleId) && classDrugs[di.titleId] != null)
                {
                    if (classDrugs[di.titleId].Equals(currentDrugList))
                        AddDoctorToList(currentDrugList, di);
                    else
                        AddDoctorToList(classDrugs[di.titleId], di);
                }
            }
        }

        private void AddDoctorToList(List<DoctorInfo> doctors, DoctorInfo di)
        {
            if (doctors == null || di == null) return;
            // Any entries with the same account are removed and the new one is appended, so the
            // account ends up once, at the end: [A, B] plus a new A gives [B, A].
            if (doctors.FindAll(p => p.account == di.account).Count() > 0)
            {
                doctors.RemoveAll(p => p.account == di.account);
                doctors.Add(di);
            }
            else
                doctors.Add(di);
        }

        /// <summary>
        /// 把在线医生放在前面
        /// </summary>
        /// <param name="infoList">从数据库获取的医生状态列表</param>
        private void SortDoctorList(List<DoctorStatus> infoList)
        {
            // Duplicate accounts in the status list are dropped, keeping the first occurrence.
            List<DoctorStatus> infoListServer1 = infoList.GroupBy(p => new { p.account }).Select(c => c.First()).ToList<DoctorStatus>();
            int i = 0;
            foreach (DoctorStatus oinfo in infoListServer1)
            {
                // Each reported pharmacist found in the current list takes its reported status and
                // queue plus one, then moves to position i, so reported ones lead in report order.
                // List [A, C, B] with reports [B, A]: B moves to 0 giving [B, A, C], then A moves
                // to 1, leaving [B, A, C].
                var drug = currentDrugList.Find(d => d.account == oinfo.account);
                if (drug != null)
                {
                    drug.status = oinfo.status;
                    drug.queueCount = oinfo.queue + 1;
                    currentDrugList.Remove(drug);
                    if (i > currentDrugList.Count)
                        AddDoctorToList(currentDrugList, drug);
                    else
                        currentDrugList.Insert(i, drug);
                    ++i;
                }
            }
        }

        /// <summary>
        /// 更新总繁忙值和抢单成功率
        /// </summary>
        private void UpdateDrugInfo()
        {
            List<APPMWebService.DoctorVariable> doctorBusiCountGrades = null;
            // Fetches busy counts and grades; on a nonzero code nothing is changed.
            int rtv = APPMWebService.GetInstance().GetDoctorVariable(0, ref doctorBusiCountGrades);
            if (rtv != 0)
            {
                App.OSSLog.Info(string.Format("update drug busicount grade fail,rtv:{0}", rtv));
                return;
            }
            if (doctorBusiCountGrades != null && doctorBusiCountGrades.Count > 0)
                foreach (APPMWebService.DoctorVariable item in doctorBusiCountGrades)
                {
                    DoctorInfo drug = null;
                    // Only pharmacists in the current category list are updated.
                    drug = currentDrugList.Find(d => d.account.Equals(item.account));
                    if (drug != null)
                    {
                        drug.busiCount = item.busiCount;
                        drug.grade = item.grade.ToString();
                    }
                }
        }

        private void GetPageDrug()
        {
            // An empty list returns early and leaves Drugs and NoDoctor as they were;
            // SwitchDiseaseCommand sets NoDoctor itself in that case.
            if (currentDrugList == null || currentDrugList.Count == 0)
            {
                return;
            }
            NoDoctor = false;
            // Page p starts at perPageCount*(p-1): page 3 at 6 per page skips 12 and takes items
            // 13 to 18. The query is deferred, so it reads currentDrugList when the UI callback
            // enumerates it.
            var d = currentDrugList.Skip((perPageCount * (CurrentPage - 1))).Take(perPageCount);
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Drugs is bound to the view, so it is changed on the UI thread.
                Drugs.Clear();
                foreach (var item in d)
                {
                    Drugs.Add(item);
                    // Each avatar loads on its own task: the cache is checked first, a download is
                    // saved back to the cache, and a failed download leaves image null.
                    Task.Factory.StartNew(() =>
                            {
                                if (!string.IsNullOrEmpty(item?.avatar))
                                {
                                    BitmapImage image = null;
                                    if (!ImageCache.Instance.GetImage(item.avatar, out image, true))
                                    {
                                        if (ImageCache.Instance.DownloadImage(item.avatar, out image))
                                        {
                                            ImageCache.Instance.SaveImage(item.avatar, image, true);
                                        }
                                    }
                                    // Freezing lets the BitmapImage be used on the UI thread
                                    // although a worker thread created it.
                                    image?.Freeze();
                                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                    {
                                        // Marshalled to the UI thread because the item is bound in
                                        // the view.
                                        item.avatarImage = image;
                                    });
                                }
                            });
                }
            });
        }

        /// <summary>
        /// 在线药师列表
        /// </summary>
        private void GetDrugInfo()
        {
            // Refreshes the URL information first when the main window has flagged it.
            if (MainWindow.kMainWindow.needReLoadUrlInfo)
                MainWindow.kMainWindow.GetUrlInfo();
            List<DoctorInfo> drugs = new List<DoctorInfo>();
            int rtn = DradaRio.Service.APPMWebService.Instance.searchDoctorWithServiceArea(0, ref drugs);
            // A failed fetch keeps the previous list; only when no list exists yet is the possibly
            // empty result stored, so drugList stops being null.
            if (rtn == 0 || drugList == null)
                drugList = drugs;
            if (rtn != 0)
            {
                App.OSSLog.Error(String.Format("获取药师列表失败,{0}", rtn));
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MainWindow.kPromptBox.SetPromptText("获取药师列表失败");
                });
                // Makes the next timer tick retry the fetch instead of its normal refresh.
                needReloadDrug = true;
            }
            else
                needReloadDrug = false;
        }
        /// <summary>
        /// Set in the constructor and cleared by the first LoadedCommand, so Init runs once per
        /// instance.
        /// </summary>
        private bool isFirstIn;
        private bool needReloadDrug;
        /// <summary>
        /// Tick counter for RefreshTimerTick's 20-tick and 720-tick cycles; it goes back to 0 at
        /// 720.
        /// </summary>
        private int refreshCount;
        #endregion

        #region switch doctor


        /// <summary>
        /// 分页显示药师列表相关
        /// </summary>
        private int perPageCount;


        /// <summary>
        /// Pharmacist list cache per category id; RebuildClassDrugs sets every entry to null.
        /// </summary>
        private Dictionary<int, List<DoctorInfo>> classDrugs;

        #endregion
        #region method for business

        /// <summary>
        /// 返回所有在线执业药师
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetConsultDrug(int type)
        {
            List<DoctorInfo> infos = null;
            // Type 1 keeps titleId 1 only, type 2 keeps every titleId, and any other type returns
            // null; both exclude status 2.
            if (type == 1)
            {
                infos = drugList.FindAll(p => p.status != 2 && p.titleId == 1);
            }
            else if (type == 2)
            {
                infos = drugList.FindAll(p => p.status != 2);
            }
            if (infos == null || infos.Count == 0)
            {
                return null;
            }
            else
            {
                // Accounts are joined with a trailing separator: accounts a and b give "a|b|".
                string dList = "";
                foreach (var item in infos)
                {
                    dList += item.account + "|";
                }
                return dList;
            }
        }
        #endregion

        private DateTime lastRefrshTime;
    }
}
