/*
 * Backs a paged list of doctors that can be filtered by disease classification. The constructor
 * loads the classifications synchronously and then loads the full doctor list on a background
 * task. Each classification's list is built lazily and cached in diseaseDoctors, where id -1 is
 * the all-doctors entry. The current and full lists live in the DoctorListDmn store rather than in
 * fields. After Loaded starts it, a 30-second timer polls online status and redraws the page.
 * Every 20th tick it updates busy counts and grades instead, and at tick 720 it reloads
 * everything. When multi-doctor is enabled, the first slot of page 1 is reserved for a combined
 * entry, and the paging arithmetic shifts to match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SyreTia.Log;
using LORVETRO.Trade;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using DradaRio;
using DradaRio.Store;
using SyreTia;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Threading;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using DradaRio.Doctor;
using System.Windows.Media.Imaging;
using DradaRio.Business;

namespace JalriNix.ViewModel
{
    /// <summary>
    /// doctor list view model.
    /// </summary>
    public class ConsultDoctorVM : DoctorsBaseVM
    {
        private RelayCommand _hoemCommand;
        /// <summary>
        /// Jumps back to page 1 and rebuilds the visible doctors from the current list.
        /// </summary>
        public RelayCommand HomeCommand
        {
            get
            {
                // The command is created on first access and then reused, so bindings always see
                // the same instance.
                return _hoemCommand ?? (_hoemCommand = new RelayCommand(() =>
                    {

                        CurrentPage = 1;
                        GetPageDoctor();
                    }));
            }
        }

        private RelayCommand _prevCommand;
        /// <summary>
        /// prev page command
        /// </summary>
        public RelayCommand PrevCommand
        {
            get
            {
                return _prevCommand ?? (_prevCommand = new RelayCommand(
                        () =>
                        {
                            // Keeps CurrentPage at 1 or above; on page 1 the command does nothing
                            // and triggers no reload.
                            if (CurrentPage <= 1)
                                return;
                            CurrentPage--;
                            GetPageDoctor();
                        }));
            }
        }

        private RelayCommand _nextCommand;
        /// <summary>
        /// next page command.
        /// </summary>
        public RelayCommand NextCommand
        {
            get
            {
                return _nextCommand ?? (_nextCommand = new RelayCommand(
                        () =>
                        {
                            // Stops at TotalPage, which is recomputed by status polls and by
                            // SwitchDisease; for example, on page 3 of 3 the command is a no-op.
                            if (CurrentPage >= TotalPage)
                                return;
                            CurrentPage++;
                            GetPageDoctor();
                        }));
            }
        }

        private RelayCommand _refreshCommand;
        /// <summary>
        /// refresh the doctor detail info.
        /// </summary>
        public RelayCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new RelayCommand(() =>
                {
                    // Goes through Refresh, so clicks within four seconds of the last run are
                    // dropped.
                    Refresh();
                }));
            }
        }

        private RelayCommand<APPMWebService.DiseaseClassify> _switchDiseaseCommand;
        /// <summary>
        /// 分诊切换命令
        /// </summary>
        public RelayCommand<APPMWebService.DiseaseClassify> SwitchDiseaseCommand
        {
            get
            {
                // The bound classification item arrives as the command parameter.
                return _switchDiseaseCommand
                    ?? (_switchDiseaseCommand = new RelayCommand<APPMWebService.DiseaseClassify>(SwitchDisease));
            }
        }

        private RelayCommand _loadedCommand;
        public RelayCommand LoadedCommand
        {
            get
            {
                return _loadedCommand
                    ?? (_loadedCommand = new RelayCommand(() =>
                        {
                            // The -1 key always exists from the constructor, so this copies the
                            // all-doctors entry into the current-list store even while it is still
                            // null, before GetDoctors has filled it. Refresh and paging then
                            // return early on the null list.
                            if (diseaseDoctors != null && diseaseDoctors.ContainsKey(-1))
                                currentDocList = diseaseDoctors[-1];
                            Refresh();
                            // The timer starts only after the first refresh, and UnloadedCommand
                            // stops it again.
                            refreshDoctorTimer.Start();
                            PelveNo.Instance.WriteLog("ConsultDoctorVM LoadedCommand");

                            // Index 0 in Diseases is the id -1 entry, which the constructor adds
                            // first.
                            SelectedIndex = 0;
                        }));
            }
        }

        private RelayCommand _unloadedCommand;
        public RelayCommand UnloadedCommand
        {
            get
            {
                return _unloadedCommand
                    ?? (_unloadedCommand = new RelayCommand(() =>
                        {
                            // Stopping the timer prevents ticks from starting background polls
                            // while the view is unloaded.
                            refreshDoctorTimer.Stop();
                        }));
            }
        }

        /// <summary>
        /// The page number is 1-based; skip and take counts are derived from it in getSkipNumber
        /// and getTakeNumber.
        /// </summary>
        private int _currentPage = 1;
        /// <summary>
        /// current page.
        /// </summary>
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                RaisePropertyChanged("CurrentPage");
            }
        }

        private int _totalPage = 1;
        /// <summary>
        /// total page.
        /// </summary>
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                _totalPage = value;
                RaisePropertyChanged("TotalPage");
            }
        }

        private bool _noDoctor;
        /// <summary>
        /// 没有医生
        /// </summary>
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
        /// <summary>
        /// 选择项
        /// </summary>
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
        /// Not a backing field: every read and write goes through the DoctorListDmn singleton, so
        /// this list is shared with other users of that store.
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
        /// Static, so that GetDoctorDetail can search it without an instance; it also lives in
        /// DoctorListDmn.
        /// </summary>
        public static List<DoctorInfo> doctorList
        {
            get { return DoctorListDmn.Instance.GetAllDoctors(); }
            set { DoctorListDmn.Instance.SetAllDoctors(value); }
        }

        /// <summary>
        /// 分诊
        /// </summary>
        public ObservableCollection<APPMWebService.DiseaseClassify> Diseases { get; set; }

        /// <summary>
        /// 医生
        /// </summary>
        public ObservableCollection<DoctorInfo> Doctors { get; set; }

        /// <summary>
        /// DoctorInitData
        /// </summary>
        private ConsultDoctorInitData initData;
        /// <summary>
        /// Set or cleared only through the messenger handlers registered in the constructor.
        /// </summary>
        public ConsultDoctorInitData InitData
        {
            set
            {
                initData = value;
                RaisePropertyChanged("InitData");
            }
            get
            {
                return initData;
            }
        }

        /// <summary>
        /// False whenever InitData is null, so clearing the resource also removes the reserved
        /// first-page slot.
        /// </summary>
        public bool isEnableMultiDoctor
        {
            get
            {
                return InitData!=null && InitData.IsEnableMultiDoctor;
            }
        }

        /// <summary>
        /// Set when GetDoctors fails; the next timer tick then retries the load instead of polling.
        /// </summary>
        private bool needReloadDoctor = false;
        /// <summary>
        /// Online-or-busy count from the previous poll, used only to detect and log a change.
        /// </summary>
        private int onLineDoctorCount = 0;
        /// <summary>
        /// Counts timer ticks from 0 to 720; it is reset when the full reload starts.
        /// </summary>
        private int refreshCount = 0;
        /// <summary>
        /// The -1 value means all doctors; GetDoctors reuses this value to re-run SwitchDisease
        /// after a reload.
        /// </summary>
        private int selectedDiseaseID = -1;
        /// <summary>
        /// Page size, fixed at construction from the screen width.
        /// </summary>
        private int perPageCount;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first Refresh always runs.
        /// </summary>
        private DateTime lastRefrshTime;
        private DispatcherTimer refreshDoctorTimer;
        /// <summary>
        /// Doctors with showType 0. Built once per full load and used as the -1 entry, so the
        /// all-doctors view excludes the other show types.
        /// </summary>
        private List<DoctorInfo> canDisplayInAllDoctor; //特殊处理
        /// <summary>
        /// Serializes the status reset and new-doctor merge against the page slicing in
        /// GetPageDoctor, since both run on pool threads.
        /// </summary>
        private readonly object statusLock = new object();

        /// <summary>
        /// Maps a classification id to its doctor list. A value is null until first built; the
        /// constructor adds every key, so indexer reads do not throw for known ids.
        /// </summary>
        private Dictionary<int, List<DoctorInfo>> diseaseDoctors;
        public ConsultDoctorVM()
        {
            Diseases = new ObservableCollection<APPMWebService.DiseaseClassify>();
            Doctors = new ObservableCollection<DoctorInfo>();

            refreshDoctorTimer = new DispatcherTimer();
            // At 30 seconds per tick, 20 ticks is 10 minutes and 720 ticks is 6 hours between full
            // reloads.
            refreshDoctorTimer.Interval = TimeSpan.FromSeconds(30);
            refreshDoctorTimer.Tick += RefreshTimerTick;

            diseaseDoctors = new Dictionary<int, List<DoctorInfo>>(20);

            // A screen 1366 or more pixels wide shows 6 doctors per page; a narrower one shows 4.
            if (SystemParameters.PrimaryScreenWidth >= 1366)
                perPageCount = 6;
            else
                perPageCount = 4;

           
            // Each handler is registered under its own token, so only messages sent with that
            // token reach it.
            Messenger.Default.Register<ConsultDoctorInitData>(this, "ConsultDoctorInitResource", OnInitResource);
            Messenger.Default.Register<Object>(this, "ConsultDoctorClearResource", OnClearResource);
            // The all-doctors entry is added first, so it always occupies index 0.
            Diseases.Add(new APPMWebService.DiseaseClassify { id = -1, name = "全部医生", remark = "展示全部医生列表", TheVisible = true });
            // A null placeholder; GetDoctors fills it once the list has arrived.
            diseaseDoctors.Add(-1, null);

            List<APPMWebService.DiseaseClassify> diseases = null;
            // Runs synchronously on the thread that constructs the view model.
            int result = APPMWebService.GetInstance().GetDiseaseClassify(ref diseases);
            // On failure only the all-doctors entry exists, but the doctor list is still loaded in
            // the background.
            if (result != 0)
            {
                App.OSSLog.Error(string.Format("获取医生分类失败,{0}", result));
                MainWindow.kPromptBox.SetPromptText("获取医生分类失败");
                Task.Factory.StartNew(GetDoctors);
                return;
            }
            if (diseases != null && diseases.Count > 0)
            {
                diseases.ForEach(d =>
                {
                    d.TheVisible = true;
                    Diseases.Add(d);
                    // Ids must be unique and not -1, since Add rejects a key that is already
                    // present.
                    diseaseDoctors.Add(d.id, null);
                });
            }
            Task.Factory.StartNew(GetDoctors);
        }
        /// <summary>
        /// 从服务器获取医生信息.
        /// </summary>
        private void GetDoctors()
        {
            // Runs on a pool thread; every UI change from here is posted through DispatcherHelper.
            if (MainWindow.kMainWindow.needReLoadUrlInfo)
                MainWindow.kMainWindow.GetUrlInfo();
            if (doctorList == null)
                doctorList = new List<DoctorInfo>();
            // SearchDoctorByType replaces dInfos only on success, so a failed call leaves
            // doctorList with its previous contents.
            List<DoctorInfo> dInfos = doctorList;
            int result = SearchDoctorByType(1, ref dInfos, 3);
            doctorList = dInfos;
            // Failure sets needReloadDoctor, so each later tick retries the load instead of
            // counting up.
            if (result != 0)
            {
                App.OSSLog.Error(string.Format("获取医生列表失败,{0}", result));
                DispatcherHelper.CheckBeginInvokeOnUI(() => MainWindow.kPromptBox.SetPromptText("获取医生列表失败"));
                needReloadDoctor = true;
                return;
            }
            needReloadDoctor = false;//不管是否获得医生列表，未超时就一直继续正常的20次循环
            string insuranceCompany = "服务由中国保险承保";
            if (!string.IsNullOrEmpty(MainWindow.kInsuranceCompany))
                insuranceCompany = MainWindow.kInsuranceCompany;
            // Rebuilt only when null, which happens on the first load and after the 720-tick
            // reset. The insurance text is stamped on each doctor only during that pass.
            if (canDisplayInAllDoctor == null)
            {
                canDisplayInAllDoctor = new List<DoctorInfo>();
                if (doctorList != null)
                {
                    foreach (DoctorInfo doctor in doctorList)
                    {
                        doctor.InsuranceCompany = insuranceCompany;
                        if (doctor.showType == 0)
                        {
                            canDisplayInAllDoctor.Add(doctor);
                        }
                    }
                }

            }
            // Only when the all-doctors entry is empty, it is filled and the current selection is
            // re-applied on the UI thread, so the view shows the freshly loaded data.
            if (diseaseDoctors[-1] == null)
            {
                if (canDisplayInAllDoctor != null)
                {
                    diseaseDoctors[-1] = canDisplayInAllDoctor;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        SwitchDisease(new APPMWebService.DiseaseClassify() { id = selectedDiseaseID });
                    });
                }
            }
        }

        /// <summary>
        /// refresh doctor detail.
        /// </summary>
        private void RefreshTimerTick(object sender, EventArgs e)
        {
            // While a load is pending, ticks do not advance refreshCount.
            if (needReloadDoctor)//获取医生列表失败
            {
                //重现获取医生列表
                Task.Factory.StartNew(GetDoctors);
                return;
            }
            refreshCount++;
            // For example, ticks 20, 40 and so on up to 700 update counts and grades, and tick 720
            // starts the full reload. These ticks skip the status poll and the page redraw.
            if (refreshCount % 20 == 0)  //每20个周期刷新一次医生信息,每720个周期重新获取医生
            {
                if (refreshCount >= 720)
                {
                    // Clearing both makes GetDoctors rebuild the filtered list and re-select the
                    // current classification.
                    canDisplayInAllDoctor = null;
                    diseaseDoctors[-1] = null;
                    refreshCount = 0;
                    Task.Factory.StartNew(GetDoctors);//全部医生列表重新获取
                }
                else
                    Task.Factory.StartNew(UpdateDoctorInfo);
                return;
            }
            // Every other tick polls status and then redraws the current page.
            Task.Factory.StartNew(new Action(() =>
            {
                GetOnlineDoctorStatus();
                GetPageDoctor();
            }));
        }
        /// <summary>
        /// Fetches online and busy doctors for the selected classification and marks the current
        /// list offline. It fetches and merges details for accounts not yet in doctorList, then
        /// copies department data, sorts, and recomputes TotalPage.
        /// </summary>
        private void GetOnlineDoctorStatus()
        {
            if (currentDocList == null || doctorList == null)
                return;
            List<DoctorStatus> doctorStatus = null;
            // The classification id comes from SwitchDisease, which sends 0 for the all-doctors
            // view.
            getAllDoctorStatusReq req = new getAllDoctorStatusReq
            {
                type = 1,
                classifyId = ConsultBusinessDmn.Instance.diseaseClassifyId.ToString()
            };
            int result = DradaRio.Service.APPMWebService.Instance.GetOnlineDoctorInfo(req, ref doctorStatus);//查询医生状态
           if (result != 0)
            {
                PelveNo.Instance.WriteLog(string.Format("ConsultDoctorVM 获取医生状态列表失败,{0}", result));
            }
            else
            {
                List<DoctorStatus> infoList = doctorStatus.FindAll(p => p.status == 0 || p.status == 1);//0:online 1:busy
                if (infoList == null)
                {
                    PelveNo.Instance.WriteLog("ConsultDoctorVM infoList==null");
                }
                else
                {
                    // A change in count is only logged; it does not trigger anything by itself.
                    if (onLineDoctorCount != infoList.Count)
                    {
                        PelveNo.Instance.WriteLog("ConsultDoctorVM onLineDoctorCount!=infoList.Count 有新医生上线");
                    }
                    onLineDoctorCount = infoList.Count;
                    //  初始化状态
                    lock (statusLock)
                    try
                    {
                        // Every doctor in the current list is reset to 2, the same offline value
                        // AddNewDoctorToList uses for new entries.
                        foreach (DoctorInfo info in currentDocList)
                        {
                            info.status = 2;
                        }
                        //  查找新上线医生
                        List<string> newDoctors = new List<string>();
                        foreach (DoctorStatus oinfo in infoList)
                        {
                            // An account missing from the full list counts as new, and its details
                            // are fetched.
                            if (!doctorList.Exists(d => oinfo.account == d.account))
                            {
                                newDoctors.Add(oinfo?.account);
                                PelveNo.Instance.WriteLog("NewDoctor.account="+oinfo?.account);
                            }
                        }
                        if (newDoctors.Count > 0)
                        {
                            PelveNo.Instance.WriteLog(string.Format("ConsultDoctorVM newDoctors.Count={0}", newDoctors?.Count));
                            List<DoctorInfo> dis = null;
                            // All new accounts are fetched in one batch request.
                            int detailResult = DradaRio.Service.APPMWebService.Instance.GetDoctorsDetails<DoctorInfo>(newDoctors, ref dis);
                            if (detailResult != 0 || dis==null)
                            {
                                // 获取医生详情失败
                                PelveNo.Instance.WriteLog(string.Format("ConsultDoctorVM 获取多个医生详情失败:{0}", detailResult));
                            }
                            else
                            {
                                // 获取医生详情成功
                                AddNewDoctorToList(dis);
                            }
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog(string.Format("ConsultDoctorVM newDoctors.Count={0}", newDoctors?.Count));
                        }
                    }
                    catch (Exception ex)
                    {
                        PelveNo.Instance.WriteLog("ConsultDoctorVM GetOnlineDoctorStatus （更新医生状态）", ex);
                    }
                    finally
                    {
                        //  copy DpmtIds from doctorStatus to currentList
                        copyDataFromStatus(infoList, currentDocList);

                        // Running in finally means the copy, sort and page count still happen if
                        // the new-doctor fetch or merge threw.
                        SortDoctorList(infoList, currentDocList);
                        // The list may have grown through new doctors, so the page count is
                        // recomputed here.
                        TotalPage = GetTotalPage(currentDocList.Count, perPageCount);
                    }
                }
            }
        }

        /// <summary>
        /// get the total page number.
        /// </summary>
        /// <param name="itemCount"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        private int GetTotalPage(int itemCount, int pageSize)
        {
            // Multi-doctor adds one slot for the combined entry. For example, 6 doctors at 6 per
            // page gives 7/6, which rounds up to 2 pages instead of 1.
            if (isEnableMultiDoctor)
                itemCount++;
            // With no doctors and the option off, this returns 0; SwitchDisease forces 1 itself
            // for an empty list.
            return (int)Math.Ceiling((double)itemCount / pageSize);
        }

        /// <summary>
        /// 数据copy
        /// </summary>
        /// <param name="statuses"></param>
        /// <param name="doctorInfos"></param>
        private void copyDataFromStatus(List<DoctorStatus> statuses, List<DoctorInfo> doctorInfos)
        {
            try
            {
                // Empty or missing input leaves the doctors unchanged.
                if (statuses == null || statuses.Count == 0 || doctorInfos == null || doctorInfos.Count == 0)
                    return;
                foreach (DoctorStatus status in statuses)
                {
                    // Entries without an account or department ids are skipped, so the matching
                    // doctor keeps its earlier values.
                    if (status == null || status.account == null || status.getDpmtIds() == null)
                    {
                        continue;
                    }
                    // Matches by account and takes the first hit; statuses with no matching doctor
                    // are ignored.
                    DoctorInfo doctor = doctorInfos.Find(d => status.account.Equals(d?.account));
                    if (doctor != null)
                    {
                        doctor.dpmtIdList = status.getDpmtIds();
                        doctor.isUseDpmtId = status.isUseDpmtId;
                        doctor.ybHospitalId = status.ybHospitalId;
                    }
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ConsultDoctorVM copyDataFromStatus() ", ex);
            }
        }
        /// <summary>
        /// 将新医生添加到所有医生列表和相关分诊列表中
        /// </summary>
        /// <param name="dis"></param>
        private void AddNewDoctorToList(List<DoctorInfo> dis)
        {
            foreach (DoctorInfo info in dis)
            {
                info.status = 2;//默认为离线，之后根据医生状态表更新实际的医生状态
                // Adding the doctor to the full list means the next poll no longer treats this
                // account as new.
                doctorList.Add(info);
                //  add new doctor to all doctor list.
                if (diseaseDoctors[-1] != null)
                    AddDoctorToList(diseaseDoctors[-1], info);//加入全部列表中
                else
                    PelveNo.Instance.WriteLog("ConsultDoctorVM GetOnlineDoctorStatus diseaseDoctors[-1]==null");
                if (info.classifyIds == null)
                {
                    continue;
                }

                foreach (int classifyId in info.classifyIds)
                {
                    // Only classification lists that have already been built are updated. Unbuilt
                    // lists later pick up the doctor from doctorList in GetClassifyDoctor.
                    if (diseaseDoctors.ContainsKey(classifyId) && diseaseDoctors[classifyId] != null)
                    {
                        //add new doctor to the current disease list.
                        if (diseaseDoctors[classifyId].Equals(currentDocList))
                            AddDoctorToList(currentDocList, info);
                        else
                            AddDoctorToList(diseaseDoctors[classifyId], info);
                    }
                }
            }
        }

        /// <summary>
        /// get the current page doctor list.
        /// </summary>
        private void GetPageDoctor()
        {

            // With an empty current list, Doctors and NoDoctor keep their previous state.
            if (currentDocList == null || currentDocList.Count == 0)
                return;

            NoDoctor = false;
            List<DoctorInfo> list;
            string onlineAccounts;
            // The slice and the account string are taken under the lock, so they cannot interleave
            // with a status reset running on another thread.
            lock (statusLock)
            {
                list = currentDocList.Skip(getSkipNumber()).Take(getTakeNumber()).ToList();
                onlineAccounts = DoctorDmn.Instance.GetOnlineDoctorAccountsStr(currentDocList);
            }

            // Doctors is an ObservableCollection bound to the view, so it is modified on the UI
            // thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Doctors.Clear();
                //如果开启了打开了多个医生的设置
                if(isEnableMultiDoctor)
                {
                    //且当前页码为1
                    if (CurrentPage == 1)
                    {
                        //显示一个将全部医生打开的按钮
                        Doctors.Add(new DoctorInfo
                        {
                            //这个账号字段用来下载医生的头像用
                            account = onlineAccounts
                        });                        
                    }
                }
                // Each avatar loads on its own task: from the cache first, otherwise it is
                // downloaded and saved.
                foreach (var item in list)
                {
                    Doctors.Add(item);
                    Task.Factory.StartNew(new Action(() =>
                    {
                        if (!string.IsNullOrEmpty(item?.avatar ))
                        {
                            BitmapImage image = null;
                            if (!ImageCache.Instance.GetImage(item.avatar, out image, true))
                                if (ImageCache.Instance.DownloadImage(item.avatar, out image))
                                    ImageCache.Instance.SaveImage(item.avatar, image, true);
                            // Freezing lets an image created on a pool thread be used on the UI
                            // thread.
                            image?.Freeze();
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    item.avatarImage = image;
                                });
                        }
                    }));
                }
            });
        }

        /// <summary>
        /// 获取页面取多长
        /// </summary>
        /// <returns></returns>
        private int getTakeNumber()
        {
            // On page 1 with multi-doctor on, one slot goes to the combined entry, so 6 per page
            // takes only 5 doctors.
            int takeCount=perPageCount;
            if(isEnableMultiDoctor)
            {
                if(CurrentPage==1)
                {
                    takeCount--;
                }
            }
            return takeCount;
        }

        /// <summary>
        /// 获取页面需跳过的项
        /// </summary>
        /// <returns></returns>
        private int getSkipNumber()
        {
            // For example, with 6 per page and multi-doctor on: page 1 skips 0 and takes 5, page 2
            // skips 5 and takes 6, page 3 skips 11 and takes 6. With the option off, page 3 skips
            // 12.
            int skipCount = perPageCount * (CurrentPage - 1);
            if (isEnableMultiDoctor)
            {
                if (CurrentPage!=1)
                {
                    skipCount--;
                }
            }
            return skipCount;
        }

        /// <summary>
        /// updateDoctorInfo from server,busiCount and grade field.
        /// </summary>
        private void UpdateDoctorInfo()
        {
            List<APPMWebService.DoctorVariable> dVars = null;
            int result = APPMWebService.GetInstance().GetDoctorVariable(1, ref dVars);
            if (result != 0)
            {
                App.OSSLog.Info(string.Format("update doctor busicount grade fail,rtv:{0}", result));
                return;
            }
            if (dVars == null || dVars.Count <= 0)
                return;
            foreach (APPMWebService.DoctorVariable dVar in dVars)
            {
                DoctorInfo doc = null;
                doc = currentDocList.Find((d) => d.account.Equals(dVar.account));
                if (doc == null)
                    continue;
                doc.busiCount = dVar.busiCount;
                // The grade is stored as a string on the doctor.
                doc.grade = dVar.grade.ToString();
            }
        }

        private void ResetDoctorsOfDiseases()
        {
            foreach (APPMWebService.DiseaseClassify dc in Diseases)
            {
                dc.Doctors = null;
            }
        }

        /// <summary>
        /// Builds a new list on every call from doctors whose classifyIds contain the id. Unlike
        /// the all-doctors list, it does not filter on showType.
        /// </summary>
        private List<DoctorInfo> GetClassifyDoctor(int id)
        {
            List<DoctorInfo> doctors = new List<DoctorInfo>();
            foreach (DoctorInfo doc in doctorList)
            {
                if (doc.classifyIds == null)
                    continue;
                if (doc.classifyIds.Contains(id))
                    doctors.Add(doc);
            }
            return doctors;
        }

        /// <summary>
        /// Returns the first doctor whose account matches, or null when there is none.
        /// </summary>
        public static void GetDoctorDetail(string account, out DoctorInfo doc)
        {
            doc = doctorList.Find(d => d.account == account);
        }

        /// <summary>
        /// refresh doctor list.
        /// </summary>
        private void Refresh()
        {
            // Runs on a pool thread and is throttled to one run every 4 seconds.
            Task.Factory.StartNew(new Action(() =>
            {
                DateTime now = DateTime.Now;
                // For example, a call 3 seconds after the last run is dropped, while one 5 seconds
                // after runs.
                if ((now - lastRefrshTime).TotalSeconds < 4)
                {
                    // A negative gap means the clock went backwards; the timestamp is reset so
                    // that later calls are not blocked.
                    if ((now - lastRefrshTime).TotalSeconds < 0)
                        lastRefrshTime = now;
                    return;
                }
                lastRefrshTime = now;
                GetOnlineDoctorStatus();
                // The status poll runs first, and the view then returns to page 1 of the refreshed
                // list.
                CurrentPage = 1;
                GetPageDoctor();
            }));
        }

        /// <summary>
        /// 获取医生列表，结果放到参数dInfos中
        /// </summary>
        /// <param name="Type">1:全部；2:在线；3:离线；4：服务号 5：当前就诊医生</param>
        /// <param name="dInfos">拉取医生列表返回参数</param>
        /// <param name="needType">根据医生的多服务标识，需要获取的医生服务的类型 1：门诊医生 2：药效评估师 3：问诊医生 4：疾病咨询专家</param>
        /// <returns>结果，0表示成功，除0表示错误，错误代码可参考服务端接口说明文档</returns>
        public int SearchDoctorByType(int Type, ref List<DoctorInfo> dInfos, int needType)
        {
            // The result starts at -1, so a thrown call never reads as success.
            int result = -1;
            List<DoctorInfo> temp = new List<DoctorInfo>();
            try
            {
                result = DradaRio.Service.APPMWebService.Instance.searchDoctorWithServiceArea(Type, ref temp);
            }
            catch (Exception e) 
            {
                // An exception is returned as the code that ErrorCode.GetMessageCode derives from
                // it, and dInfos is left untouched.
                return DradaRio.Service.ErrorCode.GetMessageCode(e,APPMWebService.getErrorCode());
            }
            if (result == 0)
            {
                // dInfos is replaced only when the call returns 0.
                dInfos = temp;
            }
            return result;
        }

        /// <summary>
        /// 切换分诊执行的方法
        /// </summary>
        /// <param name="d"></param>
        private void SwitchDisease(APPMWebService.DiseaseClassify d)
        {
            try
            {
                // The server receives 0 for the all-doctors view and the real id otherwise.
                ConsultBusinessDmn.Instance.diseaseClassifyId = d.id == -1 ? 0 : d.id;
                ConsultBusinessDmn.Instance.subBusiType = ConsultBusinessDmn.Instance.IsCurPsychiatry ? 4 : -1; //添加二级医生类型参数,设置二级医生类型
                // Remembered so that GetDoctors can re-apply this selection after a reload.
                selectedDiseaseID = d.id;
                if (doctorList == null)
                {
                    NoDoctor = true;
                    App.OSSLog.Error("医生列表为空");
                    return;
                }
                NoDoctor = false;
                Doctors.Clear();
                // Paging is reset before the new list is installed.
                CurrentPage = TotalPage = 1;
                if (diseaseDoctors[selectedDiseaseID] == null)
                {
                    if (d.id == -1)
                    {
                        // Before the first load completes, canDisplayInAllDoctor is still null, so
                        // the entry stays null and the view shows no doctors.
                        diseaseDoctors[selectedDiseaseID] = canDisplayInAllDoctor;
                    }
                    else
                    {
                        diseaseDoctors[selectedDiseaseID] = GetClassifyDoctor(selectedDiseaseID);
                    }

                }
                currentDocList = diseaseDoctors[selectedDiseaseID];

                //  第一个周期获取医生状态之前显示了医生列表，先显示了离线医生，几分钟切换科室时会出现
                //  之前科室没有显示出来的现象
                GetOnlineDoctorStatus();

                // An empty or missing list sets NoDoctor and a single page; GetPageDoctor then
                // returns early, leaving Doctors cleared.
                if (currentDocList != null && currentDocList.Count > 0)
                {
                    TotalPage = GetTotalPage(currentDocList.Count, perPageCount);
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
                // Only the exception message is logged, and the view keeps whatever state it
                // reached.
                PelveNo.Instance.WriteLog("医生 SwitchDisease" + ex.Message);
            }

        }

        private void OnInitResource(ConsultDoctorInitData data)
        {
            // Only visibility is re-checked here; TotalPage and the page contents are recomputed
            // on the next poll or page change.
            InitData=data;
            CheckDiseases();
        }

        private void OnClearResource(object obj)
        {
            // Clearing InitData turns the multi-doctor slot off.
            InitData=null;
        }

        /// <summary>
        /// 对于在特定科室下才会出现的分诊项进行是否可见的判定
        /// </summary>
        private void CheckDiseases()
        {
            if (Diseases != null)
            {
                // Ids are compared as strings against the store's configured id, and every
                // matching entry gets the same visibility.
                var specialDiseases =
                Diseases.ToList().FindAll(p => p.id.ToString() == StoreInfoDmn.Instance.mentalDiseaseClassifyID);
                foreach (var item in specialDiseases)
                {
                    item.TheVisible = DoctorDmn.Instance.IsVisibleMentalDiseaseClassify();
                }
            }
        }
    }
}
