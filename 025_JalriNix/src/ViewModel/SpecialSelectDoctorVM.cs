/*
 * Shows a paged list of doctors for a WPF view, filtered by disease category. The constructor
 * loads the categories and puts a synthetic "all" entry with id -1 first. OnLoad builds a cache of
 * doctor lists per category, fetches the full doctor list and starts a 30-second DispatcherTimer.
 * On each tick the timer either retries that load or refreshes online status and redraws the page.
 * Doctor lists are held in the DoctorListDmn and DoctorDmn singletons, so the properties here read
 * and replace shared state. When DoctorListDmn.isGetYiBaoDoctor() is true, doctors come from
 * YiBaoService and get their categories from APPMWebService; otherwise APPMWebService supplies
 * both statuses and details. SwitchDisease picks the current list, GetOnlineDoctorStatus marks and
 * sorts it, and GetPageDoctor copies one page into the bound Doctors collection.
 */
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Prescription;
using DradaRio.Service;
using DradaRio.Store;
using LORVETRO.Flow.FlowAssemble;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using JalriNix.Control.AddDoctorEvaluationControl;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using LORVETRO.Trade.YiBaoService.Entries;
using LORVETRO.Trade.YiBaoService.Entries.ResponeEntry;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

namespace JalriNix.ViewModel
{
    public class SpecialSelectDoctorVM: DoctorsBaseVM
    {
        /// <summary>
        /// The category fetch is a blocking call made during construction. The message handler is
        /// registered only when that fetch returns 0, so after a failure the view keeps just the -1
        /// entry and CheckDiseases is never triggered by message.
        /// </summary>
        public SpecialSelectDoctorVM()
        {

            Doctors = new ObservableCollection<DoctorInfo>();
            refreshDoctorTimer = new DispatcherTimer();
            // Every 30 seconds RefreshTimerTick either retries the full doctor load or refreshes
            // statuses. The timer runs between the Loaded and Unloaded commands.
            refreshDoctorTimer.Interval = TimeSpan.FromSeconds(30);
            refreshDoctorTimer.Tick += RefreshTimerTick;
            // The page size drives all paging math. A screen 1366 or 1920 pixels wide gets 6
            // doctors per page; a 1280-pixel screen gets 4.
            if (SystemParameters.PrimaryScreenWidth >= 1366)
                perPageCount = 6;
            else
                perPageCount = 4;
            //医生特病选择列表
            Diseases = new ObservableCollection<APPMWebService.DiseaseClassify>();
            // Id -1 is the "all doctors" pseudo category. diseaseDoctors stores
            // canDisplayInAllDoctor under this key, and SwitchDisease sends 0 to
            // ConsultBusinessDmn when it is chosen.
            Diseases.Add(new APPMWebService.DiseaseClassify() { id = -1, name = "全部医生", remark = "展示全部医生列表", TheVisible = true });
            List<APPMWebService.DiseaseClassify> diseaseResult = null;
            int getDiseaseResult = APPMWebService.GetInstance().GetDiseaseClassify(ref diseaseResult);
            if (getDiseaseResult != 0)
            {
                App.OSSLog.Error(string.Format("SpecialSelectDoctorVM 获取医生分类失败,{0}", getDiseaseResult));
                MainWindow.kPromptBox.SetPromptText("获取医生分类失败");
            }
            else
            {
                // Server categories are added after the -1 entry and all start visible.
                // CheckDiseases may later hide the mental-health category.
                if (diseaseResult != null && diseaseResult.Count > 0)
                {
                    diseaseResult.ForEach(d =>
                    {
                        d.TheVisible = true;
                        Diseases.Add(d);
                    });
                }
                // OnInitResource is called when another part of the program sends a string message
                // with this token.
                Messenger.Default.Register<string>(this, "SpecialSelectDoctorInitResource", OnInitResource);
            }
        }

        #region 属性命令
        /// <summary>
        /// CurrentPage is 1-based. GetPageDoctor skips perPageCount * (CurrentPage - 1) doctors to
        /// reach the page.
        /// </summary>
        int _currentPage = 1;
        public int CurrentPage
        {
            get { return _currentPage; }
            set { _currentPage = value; RaisePropertyChanged("CurrentPage"); }
        }

        /// <summary>
        /// SwitchDisease sets TotalPage to 1 for an empty category. The status-refresh paths
        /// compute Ceiling(count / perPageCount), which gives 0 for an empty list.
        /// </summary>
        int _totalPage = 1;
        public int TotalPage
        {
            get { return _totalPage; }
            set { _totalPage = value; RaisePropertyChanged("TotalPage"); }
        }

        RelayCommand _hoemCommand;
        public RelayCommand HomeCommand
        {
            get
            {
                // Goes back to page 1 and redraws from the list already held in currentDocList,
                // without any network request.
                return _hoemCommand ?? (_hoemCommand = new RelayCommand(() =>
                    {
                        CurrentPage = 1;
                        GetPageDoctor();
                    }));
            }
        }

        RelayCommand _prevCommand;
        public RelayCommand PrevCommand
        {
            get
            {
                return _prevCommand ?? (_prevCommand = new RelayCommand(() =>
                    {
                        // Stops at page 1, so CurrentPage never goes below 1 through this command.
                        if (CurrentPage <= 1) return;

                        CurrentPage--;
                        GetPageDoctor();
                    }));
            }
        }

        RelayCommand _nextCommand;
        public RelayCommand NextCommand
        {
            get
            {
                return _nextCommand ?? (_nextCommand = new RelayCommand(() =>
                    {
                        // Stops at TotalPage. After the list grows, the page count only changes
                        // when a status refresh or SwitchDisease recomputes TotalPage.
                        if (CurrentPage >= TotalPage) return;

                        CurrentPage++;
                        GetPageDoctor();
                    }
                    ));
            }
        }

        //刷新页面数据命令
        RelayCommand _refreshCommand;
        public RelayCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new RelayCommand(() =>
                {
                    // Goes through Refresh, so repeated taps within 4 seconds are ignored.
                    Refresh();
                }));
            }
        }

        //选择诊断类型命令
        RelayCommand<APPMWebService.DiseaseClassify> _switchDiseaseCommand;
        public RelayCommand<APPMWebService.DiseaseClassify> SwitchDiseaseCommand
        {
            get
            {
                // The parameter is the bound DiseaseClassify item; its id selects the cached list
                // in diseaseDoctors.
                return _switchDiseaseCommand ?? (_switchDiseaseCommand = new RelayCommand<APPMWebService.DiseaseClassify>(SwitchDisease));
            }
        }

        //页面打开加载
        RelayCommand _loadedCommand;
        public RelayCommand LoadedCommand
        {
            get
            {
                return _loadedCommand ?? (_loadedCommand = new RelayCommand(() =>
                {
                    OnLoad();
                }));
            }
        }
        //页面关掉操作
        RelayCommand _unloadedCommand;
        public RelayCommand UnloadedCommand
        {
            get
            {
                return _unloadedCommand ?? (_unloadedCommand = new RelayCommand(() =>
                {
                    // Only stops the timer. The doctor lists stay in the singletons, and the next
                    // OnLoad rebuilds diseaseDoctors and fetches again.
                    refreshDoctorTimer.Stop();
                }));
            }
        }
        /// <summary>
        /// True when doctorList is null or the chosen category has no doctors. The view uses it to
        /// show an empty state.
        /// </summary>
        bool _noDoctor;
        public bool NoDoctor
        {
            get { return _noDoctor; }
            set { _noDoctor = value; RaisePropertyChanged("NoDoctor"); }
        }

        int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; RaisePropertyChanged("SelectedIndex"); }
        }

        /// <summary>
        /// currentDocList is the same list object as the diseaseDoctors entry for the selected
        /// category. Status changes, sorting and added doctors therefore also change the cached
        /// category list.
        /// </summary>
        public List<DoctorInfo> currentDocList
        {
            get
            {
                return DoctorListDmn.Instance.GetCurrentDoctorList();
            }
            set
            {
                DoctorListDmn.Instance.SetCurrentDoctorList(value);
            }
        }
        /// <summary>
        /// getDoctorList reuses this shared status list when it is non-empty. RefreshDoctorStatus
        /// appends newly seen accounts to it.
        /// </summary>
        public List<DoctorStatus> DoctorStatuses
        {
            get { return DoctorDmn.Instance.DoctorStatuses; }
            set { DoctorDmn.Instance.DoctorStatuses = value; }
        }
        /// <summary>
        /// Holds only the doctors whose showType is 0, as filtered in InitDoctors. It backs the -1
        /// "all" category.
        /// </summary>
        private List<DoctorInfo> canDisplayInAllDoctor
        {
            get
            {
                return DoctorListDmn.Instance.GetCanDisplayInAllDoctor();
            }
            set
            {
                DoctorListDmn.Instance.SetCanDisplayInAllDoctor(value);
            }
        }
        /// <summary>
        /// Maps category id to its doctor list. A null value means the list has not been built yet;
        /// SwitchDisease fills it on first use.
        /// </summary>
        private Dictionary<int, List<DoctorInfo>> diseaseDoctors
        {
            get
            {
                return DoctorListDmn.Instance.GetDiseaseDoctors();
            }
            set
            {
                DoctorListDmn.Instance.SetDiseaseDoctors(value);
            }
        }
        /// <summary>
        /// Static so that the static GetDoctorDetail can search it. The list lives in
        /// DoctorListDmn, so any instance or caller shares it.
        /// </summary>
        public static List<DoctorInfo> doctorList
        {
            get
            {
                return DoctorListDmn.Instance.GetAllDoctors();
            }
            set
            {
                DoctorListDmn.Instance.SetAllDoctors(value);
            }
        }

        public ObservableCollection<APPMWebService.DiseaseClassify> Diseases { get; set; }
        public ObservableCollection<DoctorInfo> Doctors { get; set; }

        /// <summary>
        /// CheckDiseases compares this against each category id converted to a string.
        /// </summary>
        public string mentalDiseaseClassifyId
        {
            get
            {
                return StoreInfoDmn.Instance.mentalDiseaseClassifyID;
            }
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// Holds the status count from the previous refresh. It is only used for logging when the
        /// count changes.
        /// </summary>
        int onLineDoctorCount = 0;
        /// <summary>
        /// The order matters. The dictionary keys must exist before InitDoctors writes [-1] and
        /// SwitchDisease reads the selected id. A category id missing from Diseases would make
        /// SwitchDisease throw, and its catch would log the error.
        /// </summary>
        private void OnLoad()
        {
            // 20 is only the initial capacity; every category in Diseases gets a key that starts
            // as null.
            diseaseDoctors = new Dictionary<int, List<DoctorInfo>>(20);
            if (Diseases != null && Diseases.Count > 0)
            {
                foreach (APPMWebService.DiseaseClassify d in Diseases)
                {
                    diseaseDoctors.Add(d.id, null);
                }
            }
            //初始化医生
            InitDoctors();
            // If InitDoctors failed, [-1] is still null. currentDocList then becomes null and the
            // status refresh in Refresh returns early.
            if (diseaseDoctors != null && diseaseDoctors.ContainsKey(-1))
                currentDocList = diseaseDoctors[-1];
            // Refresh loads statuses and draws page 1 before the timer starts, so the first
            // automatic update comes 30 seconds later.
            Refresh();
            refreshDoctorTimer.Start();
            PelveNo.Instance.WriteLog("ConsultDoctorVM LoadedCommand", PelveNoTypeEnum.Diag);
            SelectedIndex = 0;
        }
        /// <summary>
        /// doctorList is replaced only when the fetch returns 0. On failure the old list is kept
        /// and needReloadDoctor makes the next tick retry this method.
        /// </summary>
        void InitDoctors()
        {
            if (MainWindow.kMainWindow.needReLoadUrlInfo) MainWindow.kMainWindow.GetUrlInfo();
            if (doctorList == null) doctorList = new List<DoctorInfo>();

            List<DoctorInfo> doctors = new List<DoctorInfo>();
            string errorMsg = null;
            int r = GetDoctors(ref doctors,ref errorMsg);
            if (r == 0)
                doctorList = doctors;
            if (r != 0)
            {
                App.OSSLog.Error(string.Format("SpecialSelectDoctorVM 获取医生列表失败,{0}", r));
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MainWindow.kPromptBox.SetPromptText("获取医生列表失败"+(string.IsNullOrEmpty(errorMsg)?"":"："+errorMsg));
                });
                needReloadDoctor = true;
            }
            else
            {
                needReloadDoctor = false;
                // A default insurance label that MainWindow.kInsuranceCompany replaces when it is
                // non-empty. It is written onto every doctor, overwriting the insuranceCode that
                // YiBaoDoctorToDoctorInfo stored.
                string insuranceCompany = "服务由中国保险承保";
                if (!string.IsNullOrEmpty(MainWindow.kInsuranceCompany))
                    insuranceCompany = MainWindow.kInsuranceCompany;
                canDisplayInAllDoctor = new List<DoctorInfo>();
                foreach (DoctorInfo i in doctorList)
                {
                    i.InsuranceCompany = insuranceCompany;
                    // Doctors with any other showType do not appear in the "all" list, but
                    // GetClassifyDoctor can still list them under their categories.
                    if (i.showType == 0)
                    {
                        canDisplayInAllDoctor.Add(i);
                    }
                }
                // Only the -1 entry is replaced here. Category lists built earlier keep their old
                // DoctorInfo objects until they are reset to null and rebuilt.
                diseaseDoctors[-1] = canDisplayInAllDoctor;

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Restores the category chosen last time; selectedDiseaseID starts at -1,
                    // which is "all".
                    SwitchDisease(new APPMWebService.DiseaseClassify() { id = selectedDiseaseID });
                });
            }
        }

        bool needReloadDoctor;
        int refreshCount = 0;
        int perPageCount;
        /// <summary>
        /// Defaults to DateTime.MinValue, so the first Refresh always passes the 4-second throttle.
        /// </summary>
        DateTime lastRefrshTime;
        DispatcherTimer refreshDoctorTimer;
        /// <summary>
        /// 获取门诊医生Timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            // After a failed load, the timer retries the full load instead of updating statuses,
            // because currentDocList may be null.
            if (needReloadDoctor)
            {
               InitDoctors();
            }
            else
            {
                GetOnlineDoctorStatus();
                GetPageDoctor();
            }
        }
        private void GetOnlineDoctorStatus()
        {
            // Both paths write to currentDocList and look up accounts in doctorList, so both must
            // exist.
            if (currentDocList == null || doctorList == null) return;
            if(!DoctorListDmn.Instance.isGetYiBaoDoctor())
                RefreshDoctorStatus();
            else
                RefreshYiBaoDoctorStatus();
        }

        /// <summary>
        /// Fetches statuses with arguments (1, 1), while getDoctorList uses (1, 0). It resets every
        /// shown doctor to status 2, registers unknown accounts, and sorts the current list against
        /// the returned statuses.
        /// </summary>
        void RefreshDoctorStatus()
        {
            List<DoctorStatus> infoList = new List<DoctorStatus>();
            int result = DradaRio.Service.APPMWebService.Instance.GetInsuranceDoctors(1, 1, ref infoList);
            if (result != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("SpecialSelectDoctorVM 获取医生状态列表失败,{0}", result), PelveNoTypeEnum.Diag);
                return;
            }
            else
            {
                if (infoList == null)
                {
                    PelveNo.Instance.WriteLog("SpecialSelectDoctorVM infoList==null", PelveNoTypeEnum.Diag);
                    return;
                }
            }

            // The count is logged but does not decide anything; new doctors are found by the
            // account lookup below.
            if (onLineDoctorCount != infoList.Count)
            {
                PelveNo.Instance.WriteLog("SpecialSelectDoctorVM onLineDoctorCount!=infoList.Count 有新医生上线", PelveNoTypeEnum.Diag);
            }
            onLineDoctorCount = infoList.Count;

            try
            {
                // Every doctor in the current list is reset to status 2 before sorting, so status
                // values left from the previous refresh do not carry over.
                foreach (var item in currentDocList) item.status = 2;//已登陆，点击可转接。
                //新登陆的医生
                List<string> newDoctors = new List<string>();
                // An account not found in doctorList counts as new. DoctorDmn.DoctorStatuses gains
                // any missing status, but only when that list is not null.
                foreach (DoctorStatus oinfo in infoList)
                {
                    //添加新上线医生
                    var newDoc = doctorList.Exists(d => oinfo.account == d.account);
                    if (!newDoc)
                    {
                        newDoctors.Add(oinfo?.account);
                        PelveNo.Instance.WriteLog("SpecialSelectDoctorVM NewDoctor.account=" + oinfo?.account, PelveNoTypeEnum.Diag);
                    }
                    //更新DoctorDmn中的医生状态，用于转接列表及延时处方界面
                    if (DoctorDmn.Instance.DoctorStatuses != null && DoctorDmn.Instance.DoctorStatuses.Exists(d => oinfo.account == d.account) == false)
                    {
                        DoctorDmn.Instance.DoctorStatuses.Add(oinfo);
                    }
                }

                if (newDoctors.Count > 0)
                {
                    PelveNo.Instance.WriteLog("SpecialSelectDoctorVM newDoctors.Count=" + newDoctors?.Count, PelveNoTypeEnum.Diag);
                    //获取多个医生详情
                    List<DoctorInfo> diList = null;
                    // One call fetches details for all new accounts. If it fails, this round adds
                    // nothing; the same accounts are still unknown and are tried again on the next
                    // refresh.
                    int resault = DradaRio.Service.APPMWebService.Instance.GetDoctorsDetails(newDoctors, ref diList);
                    if (resault != 0 || diList == null)
                    {
                        PelveNo.Instance.WriteLog("SpecialSelectDoctorVM 获取多个医生详情失败:" + resault, PelveNoTypeEnum.Diag);
                    }
                    else
                    {
                        AddNewDoctorToList(diList);
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog("SpecialSelectDoctorVM newDoctors.Count=" + newDoctors?.Count, PelveNoTypeEnum.Diag);
                }
            }
            catch (Exception ex)
            { PelveNo.Instance.WriteLog("ConsultDoctorVM GetOnlineDoctorStatus （更新医生状态）", ex, PelveNoTypeEnum.Diag); }
            finally
            {
                //医生按在线、离线排序
                SortDoctorList(infoList, currentDocList);
                // Runs in finally, so sorting and paging still happen after an exception. Example:
                // 13 doctors at 6 per page gives Ceiling(2.17) = 3 pages.
                TotalPage = (int)Math.Ceiling((double)currentDocList.Count / perPageCount);
            }
        }
        /// <summary>
        /// In YiBao mode the same list call returns both status and details, with onlineType 1. New
        /// accounts need no second detail request, and DoctorDmn.DoctorStatuses is not updated on
        /// this path.
        /// </summary>
        void RefreshYiBaoDoctorStatus()
        {
            List<DoctorStatus> infoList = new List<DoctorStatus>();
            List<DoctorInfo> infoYiBaoList = new List<DoctorInfo>();
            string errorMsg = null;
            try
            {
                int result = GetYiBaoDoctorsWithClassify(1, ref infoYiBaoList,ref errorMsg);
                if (result != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("SpecialSelectDoctorVM 获取多个医生详情失败:" + result), PelveNoTypeEnum.Diag);
                    // A return inside try still runs finally. infoList is still the empty list
                    // created above, so the current list is sorted against no statuses.
                    return;
                }
                foreach (var item in currentDocList) item.status = 2;//已登陆，点击可转接。
                if (infoYiBaoList == null || infoYiBaoList.Count == 0)
                {
                    PelveNo.Instance.WriteLog("SpecialSelectDoctorVM RefreshYiBaoDoctorStatus() 没有医保医生在线", PelveNoTypeEnum.Diag);
                    return;
                }
                DoctorDmn doctorDmn = DoctorDmn.Instance;
                //转换医生state
                infoList = infoYiBaoList.Select(doctorDmn.DoctorInfoToDoctorStatus).ToList();

                //新登陆的医生
                List<DoctorInfo> newDoctors = new List<DoctorInfo>();
                foreach (DoctorInfo oinfo in infoYiBaoList)
                {
                    //添加新上线医生
                    var newDoc = doctorList.Exists(d => oinfo.account == d.account);
                    if (!newDoc)
                    {
                        newDoctors.Add(oinfo);
                        PelveNo.Instance.WriteLog("SpecialSelectDoctorVM NewDoctor.account=" + oinfo?.account, PelveNoTypeEnum.Diag);
                    }
                }
                PelveNo.Instance.WriteLog("SpecialSelectDoctorVM newDoctors.Count=" + newDoctors?.Count, PelveNoTypeEnum.Diag);

                if (newDoctors.Count > 0)
                {
                    AddNewDoctorToList(newDoctors);
                }
            }
            catch (Exception ex)
            { PelveNo.Instance.WriteLog("ConsultDoctorVM GetOnlineDoctorStatus （更新医生状态）", ex, PelveNoTypeEnum.Diag); }
            finally
            {
                //医生按在线、离线排序
                if (infoList!=null)
                {
                    SortDoctorList(infoList, currentDocList);
                    TotalPage = (int)Math.Ceiling((double)currentDocList.Count / perPageCount);
                }
            }
        }

        /// <summary>
        /// 将新医生加入医生列表
        /// </summary>
        /// <param name="dis"></param>
        void AddNewDoctorToList(List<DoctorInfo> dis)
        {
            foreach (DoctorInfo oinfo in dis)
            {
                //添加到doctorList
                oinfo.status = 2;//已登陆，点击可转接。
                doctorList.Add(oinfo);
                //添加到所有在线医生列表
                if (diseaseDoctors[-1] != null)
                {
                    // Unlike InitDoctors, this step does not check showType, so any newly seen
                    // doctor joins the -1 list.
                    AddDoctorToList(diseaseDoctors[-1], oinfo);
                }
                else
                    PelveNo.Instance.WriteLog("SpecialSelectDoctorVM GetOnlineDoctorStatus diseaseDoctors[-1]==null", PelveNoTypeEnum.Diag);
                //处理医生分类
                if (oinfo.classifyIds == null)
                {
                    continue;
                }
                foreach (var f in oinfo.classifyIds)
                {
                    // Categories not built yet are skipped. When they are opened later,
                    // GetClassifyDoctor builds them from doctorList, which already contains the
                    // doctor.
                    if (diseaseDoctors.ContainsKey(f) && diseaseDoctors[f] != null)
                    {
                        // Equals on a List compares references, so this branch is taken when the
                        // category is the one on screen.
                        if (diseaseDoctors[f].Equals(currentDocList))
                        {
                            AddDoctorToList(currentDocList, oinfo);
                        }
                        else
                        {
                            AddDoctorToList(diseaseDoctors[f], oinfo);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 刷新当前页的医生列表
        /// </summary>
        void GetPageDoctor()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Doctors.Clear();
                if (currentDocList == null || currentDocList.Count == 0) return;
                NoDoctor = false;
                var pageDocs = currentDocList.Skip(perPageCount * (CurrentPage - 1)).Take(perPageCount);

                foreach (var item in pageDocs)
                {
                    Doctors.Add(item);
                    // Each avatar loads on a worker task. It checks the image cache first,
                    // otherwise downloads the image and saves it to the cache. The task then sets
                    // the image back on the UI thread.
                    Task.Factory.StartNew(() =>
                    {
                        if (!string.IsNullOrEmpty(item?.avatar))
                        {
                            BitmapImage showImage = null;
                            if (!ImageCache.Instance.GetImage(item.avatar, out showImage, true))
                                if (ImageCache.Instance.DownloadImage(item.avatar, out showImage))
                                    ImageCache.Instance.SaveImage(item.avatar, showImage, true);
                            // Freezing the image lets a BitmapImage created on the worker thread
                            // be used by the UI thread. A failed load leaves it null and skips the
                            // freeze.
                            showImage?.Freeze();
                            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                                item.avatarImage = showImage; });
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Sets the Doctors property of every category in Diseases to null.
        /// </summary>
        void ResetDoctorsOfDiseases()
        {
            foreach (APPMWebService.DiseaseClassify d in Diseases)
            {
                d.Doctors = null;
            }
        }

        /// <summary>
        /// 获取分类下弄的医生列表
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        List<DoctorInfo> GetClassifyDoctor(int id)
        {
            var availables = new List<DoctorInfo>();
            foreach (DoctorInfo item in doctorList)
            {
                if (item.classifyIds == null) continue;
                if (item.classifyIds.Contains(id))
                    availables.Add(item);
            }
            return availables;
        }

        /// <summary>
        /// Returns null in doc when no account matches. doctorList must be non-null, because Find
        /// is called on it directly.
        /// </summary>
        public static void GetDoctorDetail(string account, out DoctorInfo doc)
        {
            doc = doctorList.Find(d => d.account == account);
        }

        /// <summary>
        /// Example: a call at 10:00:00 followed by one at 10:00:03 is ignored, since 3 is less than
        /// 4.
        /// </summary>
        void Refresh()
        {
            var currentTime = DateTime.Now;
            if ((currentTime - lastRefrshTime).TotalSeconds < 4)//防止重复请求
            {
                // A negative difference means the clock moved back. Resetting the stamp here stops
                // every later call from being ignored until the clock passes the old time.
                if ((currentTime - lastRefrshTime).TotalSeconds < 0)//当前时间小于前一次刷新时间
                    lastRefrshTime = currentTime;
                return;
            }
            lastRefrshTime = currentTime;
            GetOnlineDoctorStatus();
            // A refresh always goes back to page 1 before redrawing.
            CurrentPage = 1;
            GetPageDoctor();
        }

        /// <summary>
        /// Returns 0 on success and otherwise a service code. An exception in either path gives
        /// -101 and leaves errorMsg unchanged.
        /// </summary>
        int GetDoctors(ref List<DoctorInfo> doctors, ref string errorMsg)
        {
            try
            {
                if (DoctorListDmn.Instance.isGetYiBaoDoctor())
                {
                    //医保医生分类根据医院配置的医生分类获取服务器医生分类，服务器医生列表过滤分类获取医保医生分类列表。
                    //没有工接口获取医保医生分类，所以不能获取所有医保医生列表避免产生混乱。
                    return GetYiBaoDoctorsWithClassify(0, ref doctors, ref errorMsg);
                }
                else
                {
                    return getDoctorList(ref doctors, ref errorMsg);
                }
            }
            catch (Exception ex)
            {
                return -101;
            }
        }

        /// <summary>
        /// 获取门诊和处方外诊模块的医生列表
        /// </summary>
        /// <param name="doctors"></param>
        /// <returns></returns>
        int getDoctorList(ref List<DoctorInfo> doctors, ref string errorMsg)
        {
            List<DoctorStatus> doctorStatuses = DoctorStatuses;//处方转接获取过医生列表的话直接赋值
            if (doctorStatuses == null || doctorStatuses.Count == 0)
            {
                int getDoctorListResult = DradaRio.Service.APPMWebService.Instance.GetInsuranceDoctors(1, 0, ref doctorStatuses);
                if (getDoctorListResult != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("APPMWebService searchDoctorWithServiceArea getAccountsResult={0}", getDoctorListResult), PelveNoTypeEnum.Diag);
                    return getDoctorListResult;
                }
                // An empty account list returns 0 here. InitDoctors treats that as success, and
                // doctorList becomes the empty list.
                if (doctorStatuses == null || doctorStatuses.Count == 0) return getDoctorListResult;//没有nil医生账号
            }
            return getDoctorListByStatuses(doctorStatuses, ref doctors, ref errorMsg);
        }

        /// <summary>
        /// 根据账号获取医生列表
        /// </summary>
        /// <param name="doctorStatuses">医生账号及状态</param>
        /// <param name="doctors">返回医生列表</param>
        /// <returns></returns>
        int getDoctorListByStatuses(List<DoctorStatus> doctorStatuses, ref List<DoctorInfo> doctors, ref string errorMsg)
        {
            if (doctors == null) doctors = new List<DoctorInfo>();

            int perReqCount = 99;
            // Rounds up. Example: 250 accounts gives 250 / 99 = 2 with remainder 52, so 3 requests
            // of 99, 99 and 52.
            int reqCount = doctorStatuses.Count % perReqCount == 0 ? doctorStatuses.Count / perReqCount : doctorStatuses.Count / perReqCount + 1;
            List<string> AccountNames = doctorStatuses.Select(status => status.account).ToList();
            for (int i = 0; i < reqCount; i++)
            {
                List<DoctorInfo> pagedoctors = new List<DoctorInfo>();
                DradaRio.Service.APPMWebService.Instance.GetDoctorsDetail(AccountNames.Skip(i * perReqCount).Take(perReqCount).ToList(), ref pagedoctors);
                if (pagedoctors != null)
                    foreach (var pagedoc in pagedoctors) doctors.Add(pagedoc);
            }
            if (doctors.Count <= 0)
            {
                return -102;
            }
            return 0;
        }

        /// <summary>
        /// Starts at -1 ("all") and keeps the last chosen category, so InitDoctors can restore it
        /// after a reload.
        /// </summary>
        int selectedDiseaseID = -1;
        /// <summary>
        /// Sends the selection to ConsultBusinessDmn (-1 becomes 0, and subBusiType follows
        /// IsCurPsychiatry). It then picks or lazily builds the category list, refreshes statuses
        /// and draws page 1. Exceptions, such as an id missing from diseaseDoctors, are only
        /// logged.
        /// </summary>
        void SwitchDisease(APPMWebService.DiseaseClassify d)
        {
            try
            {
                ConsultBusinessDmn.Instance.diseaseClassifyId = d.id == -1 ? 0 : d.id;
                if (ConsultBusinessDmn.Instance.IsCurPsychiatry)
                    ConsultBusinessDmn.Instance.subBusiType = (int)SubBusinessType.专业科;
                else ConsultBusinessDmn.Instance.subBusiType = -1;
                selectedDiseaseID = d.id;//记录选择的医生分类
                if (doctorList == null)
                {
                    NoDoctor = true;
                    App.OSSLog.Error("医生列表为空");
                    return;
                }
                NoDoctor = false;
                Doctors.Clear();
                // Resets paging before the new list is chosen, so a page number from the old
                // category cannot point past the end.
                CurrentPage = TotalPage = 1;
                if (diseaseDoctors[selectedDiseaseID] == null)
                {
                    if (d.id == -1)
                        diseaseDoctors[selectedDiseaseID] = canDisplayInAllDoctor;
                    else
                        diseaseDoctors[selectedDiseaseID] = GetClassifyDoctor(selectedDiseaseID); //获取分类下的医生列表
                }
                currentDocList = diseaseDoctors[selectedDiseaseID];
                // The status refresh also sorts the list and sets TotalPage. The calculation below
                // repeats that and sets 1 when the category is empty.
                GetOnlineDoctorStatus();
                if (currentDocList != null && currentDocList.Count > 0)
                {
                    TotalPage = (int)Math.Ceiling((double)currentDocList.Count / perPageCount);//总页数
                }
                else
                {
                    NoDoctor = true;
                    TotalPage = 1;
                }
                GetPageDoctor();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("医生 SwitchDisease" + ex.Message, PelveNoTypeEnum.Diag);
            }
        }

        /// <summary>
        /// The message text is ignored; any message with this token re-checks category visibility.
        /// </summary>
        void OnInitResource(string title)
        {
            CheckDiseases();
        }

        /// <summary>
        /// 当医保通道时，无法隐藏新患者咨询中的心理医生列表，所以可以在心理医生模块登录时修改diseaseClassifyVisible字段为true，null或false状态可见true不可见
        /// </summary>
        private void CheckDiseases()
        {
            if (Diseases != null)
            {
                var results = Diseases.ToList().FindAll(p => p.id.ToString() == mentalDiseaseClassifyId);
                foreach (var disease in results)
                {
                    disease.TheVisible = DoctorDmn.Instance.IsVisibleMentalDiseaseClassify();
                }
            }
        }
        #endregion

        #region 医保相关
        /// <summary>
        /// 有医生账号的情况下获取医保医生信息
        /// </summary>
        /// <param name="onlineType"></param>
        /// <param name="doctors"></param>
        /// <returns></returns>
        private int GetYiBaoDoctorsWithClassify(int onlineType, ref List<DoctorInfo> doctors, ref string errorMsg)
        {
            List<DoctorInfo> doctorsWithClassify;
            int resault = -1;
            //从医保服务端得到医保医生列表
            List<DoctorInfo> infoAllList = new List<DoctorInfo>();
            resault = GetYibaoDoctors(onlineType, ref infoAllList,ref errorMsg);//post请求 根据医院获取医保医生列表
            // A failure returns the service code. A success with no doctors returns 0 and leaves
            // doctors as the caller passed it.
            if (resault != 0 || infoAllList == null || infoAllList.Count == 0) return resault;
            //从医保服务端获取医生医保医院分类
            List<DoctorStatus> infoList = infoAllList.Select(DoctorDmn.Instance.DoctorInfoToDoctorStatus).ToList();
            doctorsWithClassify = new List<DoctorInfo>();
            resault = getDoctorListByStatuses(infoList, ref doctorsWithClassify, ref errorMsg); //根据账号及状态获取医生列表
            // If the lookup fails, the method still returns 0. The YiBao doctors then keep
            // whatever classifyIds they had, and only the categories these values fill can list
            // them.
            if (resault == 0 && doctorsWithClassify?.Count > 0)//医保医生有（医保医院分类、评分）
            {
                infoAllList.ForEach(yibaoDoctor =>
                {
                    if (yibaoDoctor == null) return;
                    var doc = doctorsWithClassify.Find(item => yibaoDoctor.account == item?.account);
                    if (doc != null)
                    {
                        yibaoDoctor.classifyIds = doc.classifyIds;
                        yibaoDoctor.grade = doc.grade;
                        yibaoDoctor.busiCount = doc.busiCount;
                    }
                });
            }
            // The caller receives the YiBao objects, not doctorsWithClassify; only the three
            // copied fields come from the second source.
            doctors = infoAllList;
            return 0;
        }

        /// <summary>
        /// Requests doctorType 1. A non-empty baseDoctors list replaces DoctorDmn.baseDoctors.
        /// doctors is left unchanged when the response has no doctors.
        /// </summary>
        private int GetYibaoDoctors(int onlineType, ref List<DoctorInfo> doctors,ref string errorMsg)
        {
            GetYibaoHospitalDoctorsData<YiBaoDoctor> data = new GetYibaoHospitalDoctorsData<YiBaoDoctor>();
            int result = GetYiBaoHospitalDoctors<YiBaoDoctor>(1, onlineType, ref data, ref errorMsg);//用医保服务器此接口得到的医生列表和APPMWebService.getStoreDoctors得到的医生列表不一样，而该接口是医保的自接口没有分页无法根据医生类型判断接诊状态
            //param: doctorType：医生类型（1：医院资质的医生，2：医院下所有的医生）；onlineType：医生类型（1：医院下所有的医生，0：只返回当前在线的医生）
            if (result != 0 || data == null) return result;
            if (data.baseDoctors?.Count > 0)
            {
                DoctorDmn.Instance.baseDoctors = data.baseDoctors;//通用医生列表
            }
            if (data.doctors != null && data.doctors.Count > 0)
            {
                doctors = data.doctors.Select(YiBaoDoctorToDoctorInfo).ToList();//转换类型
            }
            return result;
        }

        /// <summary>
        /// Copies fields by name. Each numeric string goes through NumberConvertHelper.StringToLong
        /// with the field's current value as the second argument, and jobType and queueCount are
        /// cast to int.
        /// </summary>
        private DoctorInfo YiBaoDoctorToDoctorInfo(YiBaoDoctor yiBaoD)
        {
            DoctorInfo d = new DoctorInfo();
            d.account = yiBaoD.account;
            d.avatar = yiBaoD.avatar;
            d.avatarImage = yiBaoD.AvatarImage;
            d.supDpmtName = yiBaoD.deptName;
            d.fullName = yiBaoD.name;
            d.hospitalId = NumberConvertHelper.StringToLong(yiBaoD.hospitalId, d.hospitalId);
            d.InsuranceCompany = yiBaoD.insuranceCode;
            d.jobType = (int)NumberConvertHelper.StringToLong(yiBaoD.jobType, d.jobType);
            d.profession = yiBaoD.profession;
            d.profile = yiBaoD.profile;
            d.queueCount = (int)NumberConvertHelper.StringToLong(yiBaoD.queue, d.queueCount);
            d.regPic = yiBaoD.regPic;
            d.weight = yiBaoD.weight;
            d.title = yiBaoD.titleName;
            return d;
        }
        /// <summary>
        /// 获取医保门诊医生列表
        /// </summary>
        /// <typeparam name="Doctor"></typeparam>
        /// <param name="doctorType"></param>
        /// <param name="onlineType"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private int GetYiBaoHospitalDoctors<Doctor>(int doctorType, int onlineType, ref GetYibaoHospitalDoctorsData<Doctor> data,ref string errorMsg)
        {
            GetDoctorsReq doctorReq = new GetDoctorsReq();
            doctorReq.type = doctorType;
            doctorReq.online = onlineType;
            doctorReq.storeId = long.Parse(RequestCachData.Instance.storeID);
            // tcm is 1 only when realPresType is 1; every other value sends 0.
            doctorReq.tcm = PrescriptionData.Instance.realPresType == 1 ? 1 : 0;
            doctorReq.platform = 0;
            /*标准2018诊断代码*/
            doctorReq.diagCodeList = PrescriptionData.Instance.diagCodeList;
            int yibaoHospitalId = 0;
            // hospitalId is sent only when the terminal's value parses as an int, so "0012" is
            // sent as "12". A value that does not parse leaves the field unset.
            if (!string.IsNullOrEmpty(ConsultBusinessDmn.Instance.yiBaoTerminalData?.hospitalId) &&
                int.TryParse(ConsultBusinessDmn.Instance.yiBaoTerminalData?.hospitalId, out yibaoHospitalId))
                doctorReq.hospitalId = yibaoHospitalId.ToString();//如果是医保医生就赋值
            // Title filters are sent only when the list is non-empty.
            if (DoctorDmn.Instance.professionalTitleIds?.Count > 0) doctorReq.titleIds = DoctorDmn.Instance.professionalTitleIds;
            doctorReq.version = 2;
            return DradaRio.Service.YiBaoService.Instance.GetDocrotStatus<Doctor>("getYibaoDoctors", doctorReq, ref data, ref errorMsg);
        }
        #endregion
    }
}
