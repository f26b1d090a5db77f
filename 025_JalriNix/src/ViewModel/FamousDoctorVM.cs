/*
 * Keeps a list of famous doctors with their online state and shows it one page at a time, four or
 * three doctors per page depending on screen width. The constructor starts a background load.
 * LoadedCommand runs one refresh at once and starts a 30-second timer, which UnloadedCommand
 * stops. Each tick either retries a failed load, refreshes online status, updates visit counts and
 * grades, or reloads the whole list. doctorList is shared between the background load and the UI
 * thread and is guarded by doctorLock, while Doctors, the bound page, is filled through the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using SyreTia.Log;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;
using DradaRio.Service;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using DradaRio;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;

namespace JalriNix.ViewModel
{
    using FamousDoctor = DradaRio.FamousDoctor;
    public class FamousDoctorVM : ViewModelBase
    {
        private RelayCommand _hoemCommand;
        public RelayCommand HomeCommand
        {
            get
            {
                return _hoemCommand
                ?? (_hoemCommand = new RelayCommand(
                    () =>
                    {
                        // Home and the paging commands reslice the cached doctorList without
                        // calling the service.
                        CurrentPage = 1;
                        GetPageDoctor();
                    }));
            }
        }

        private RelayCommand _prevCommand;
        public RelayCommand PrevCommand
        {
            get
            {
                return _prevCommand
                ?? (_prevCommand = new RelayCommand(
                    () =>
                    {
                        if (CurrentPage <= 1)
                            return;
                        CurrentPage--;

                        GetPageDoctor();
                    }));
            }
        }

        private RelayCommand _nextCommand;
        public RelayCommand NextCommand
        {
            get
            {
                return _nextCommand
                ?? (_nextCommand = new RelayCommand(
                    () =>
                    {
                        if (CurrentPage >= TotalPage)
                            return;

                        CurrentPage++;
                        GetPageDoctor();
                    }));
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private RelayCommand _refreshCommand;
        public RelayCommand RefreshCommand
        {
            get
            {
                return _refreshCommand
                ?? (_refreshCommand = new RelayCommand(
                    () =>
                    {
                        // Presses within 4 seconds of the last accepted refresh are ignored.
                        // lastRefrshTime starts at DateTime.MinValue, so the first press always
                        // goes through. The status is refreshed first, then the view returns to
                        // page 1.
                        if ((DateTime.Now - lastRefrshTime).TotalSeconds < 4)
                        {
                            return;
                        }
                        else
                        {
                            lastRefrshTime = DateTime.Now;
                            GetOnlineDoctorStatus();
                            CurrentPage = 1;
                            GetPageDoctor();
                        }
                    }));
            }
        }

        /// <summary>
        /// This is the timer period in seconds. The tick counts in RefreshTimerTick build on it: 20
        /// ticks make 10 minutes and 720 ticks make 6 hours.
        /// </summary>
        private const int RefreshDoctorInterval = 30;
        private DispatcherTimer refreshDoctorTimer;
        private int refreshCount = 0;

        private RelayCommand _loadedCommand;
        public RelayCommand LoadedCommand
        {
            get
            {
                return _loadedCommand
                ?? (_loadedCommand = new RelayCommand(
                    () =>
                    {
                        // Running a tick at once shows fresh status without waiting 30 seconds; it
                        // also advances refreshCount the same way a timer tick does.
                        RefreshTimerTick(null, null);
                        refreshDoctorTimer.Start();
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
                ?? (_unloadedCommand = new RelayCommand(
                    () =>
                    {
                        refreshDoctorTimer.Stop();
                    }));
            }
        }
        /// <summary>
        /// 当前页数
        /// </summary>
        private int _currentPage = 1;
        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                _currentPage = value;
                RaisePropertyChanged("CurrentPage");
            }
        }
        /// <summary>
        /// 总页数
        /// </summary>
        private int _totalPage = 1;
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
        public bool NoDoctor
        {
            get { return _noDoctor; }
            set
            {
                _noDoctor = value;
                RaisePropertyChanged("NoDoctor");
            }
        }
        /// <summary>
        /// This border width is chosen in the constructor together with the page size.
        /// </summary>
        public int BorderWidth { set; get; }

        /// <summary>
        /// 当前选中行
        /// </summary>
        private int _selectedIndex;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// The page size is set from screen width in the constructor; page slicing and TotalPage
        /// both use it.
        /// </summary>
        private int perPageCount = 4;
        /// <summary>
        /// This flag is set when the last full load failed, so the next tick retries the load
        /// instead of counting.
        /// </summary>
        private bool needReloadDoctor = false;
        private DateTime lastRefrshTime;
        private readonly object doctorLock = new object();
        public ObservableCollection<FamousDoctor> Doctors { set; get; }
        public FamousDoctorVM()
        {
            refreshDoctorTimer = new DispatcherTimer();
            refreshDoctorTimer.Interval = TimeSpan.FromSeconds(RefreshDoctorInterval);
            refreshDoctorTimer.Tick += RefreshTimerTick;
            // The width check uses the primary screen's width in device-independent units.
            if (SystemParameters.PrimaryScreenWidth >= 1366)
            {
                perPageCount = 4;
                BorderWidth = 294;
            }
            else
            {
                perPageCount = 3;
                BorderWidth = 282;
            }

            Doctors = new ObservableCollection<FamousDoctor>();
            // The first load runs on a pool thread so the constructor does not wait for the
            // service. This is why GetDoctors and the methods it calls take doctorLock and hand UI
            // work to the dispatcher.
            System.Threading.Tasks.Task.Factory.StartNew(GetDoctors);
           
        }

        private void RefreshTimerTick(object sender, EventArgs e)
        {
            // refreshCount advances only while the last load succeeded; after a failed load, every
            // tick retries GetDoctors.
            if (needReloadDoctor)
            {
                GetDoctors();
            }
            else
            {
                // Ticks 1 to 19 refresh online status and the page. Ticks 20, 40 and so on up to
                // 700 update counts and grades. Tick 720 resets the count and reloads the list.
                if (++refreshCount % 20 == 0)
                {
                    // 每10分钟 更新 医生接诊数与评分
                    // 每6小时 触发 重新 加载
                    if (refreshCount >= 720)
                    {
                        refreshCount = 0;
                        GetDoctors();
                    }
                    else
                    {
                        UpdateDoctorInfo();
                    }
                }
                else
                {
                    GetOnlineDoctorStatus();
                    GetPageDoctor();
                }
            }
        }

        private List<FamousDoctor> doctorList;        
        /// <summary>
        /// Nested calls to GetOnlineDoctorStatus and GetPageDoctor take doctorLock again on the
        /// same thread, which a C# lock allows.
        /// </summary>
        private void GetDoctors()
        {
            lock (doctorLock)
            {
            if (MainWindow.kMainWindow.needReLoadUrlInfo)
                MainWindow.kMainWindow.GetUrlInfo();                 //重新获取 url 的值
            List<FamousDoctor> doctors = null;
            int rtv = DradaRio.Service.APPMWebService.Instance.GetFamousDoctors( ref doctors);
            // A failure leaves the previous doctorList in place and sets needReloadDoctor so that
            // the timer retries.
            if (rtv != 0 || doctors == null)
            {
                App.OSSLog.Error(string.Format("获取医生列表失败,{0}", rtv));
                // 获取医生失败
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() => PromptWindow2.Instance.SetPromptText("获取名医列表失败"));
                needReloadDoctor = true;
                return;
            }
            doctorList = doctors;
            needReloadDoctor = false;
            // For example, 10 doctors at 4 per page give Ceiling(2.5) = 3 pages, and an empty list
            // still gives 1. CurrentPage is not reset here.
            TotalPage = (int)Math.Max(1, Math.Ceiling((double)doctorList.Count / perPageCount));

            GetOnlineDoctorStatus();

            // 展示页面
            GetPageDoctor();
            }
        }

        /// <summary>
        /// The page is copied with ToList inside the lock, so the UI callback works on its own list
        /// while other threads may change doctorList. With nothing loaded, the method returns early
        /// and the previous page stays on screen.
        /// </summary>
        private void GetPageDoctor()
        {
            lock (doctorLock)
            {
            if (doctorList == null || doctorList.Count == 0)
                return;

            var doctors = doctorList.Skip(perPageCount * (CurrentPage - 1)).Take(perPageCount).ToList();
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Doctors.Clear();
                foreach (var doc in doctors)
                {
                    FamousDoctor temp = doc;
                    Doctors.Add(temp);
                }
            });
            }
        }

        /// <summary>
        /// Marks every doctor offline, fetches the online statuses, appends any online accounts not
        /// yet listed, then moves matched doctors to the front. If the status call fails, all
        /// doctors stay marked offline.
        /// </summary>
        private void GetOnlineDoctorStatus()
        {
            lock (doctorLock)
            {
            if (doctorList == null)
                doctorList = new List<FamousDoctor>(); 

            // 假设医生都是不在线的
            foreach (FamousDoctor doctor in doctorList)
            {
                doctor.status = (int)DcStatus.NotOnline;
            }

            // 获取在线医生
            List<DoctorStatus> dcStatus = null;

            int rtv = DradaRio.Service.APPMWebService.Instance.GetOnlineFamouseDoctors(ref dcStatus);
            if (rtv != 0)
            {
                App.OSSLog.Error(string.Format("获取名医在线列表失败,{0}", rtv));
                PelveNo.Instance.WriteLog(string.Format("获取名医在线列表失败,{0}", rtv), PelveNoTypeEnum.DeBug);
                return;
            }

            if (dcStatus == null)
                return;

            // An account counts as newly online when its status is below the NotOnline value and
            // no listed doctor has that account. Details for all such accounts are fetched in one
            // call below.
            List<string> newDoctors = new List<string>();

            // 与已获取的名医列表对比一下，是否有变化
            foreach (DoctorStatus info in dcStatus)
            {
                // 新上线医生
                if (info.status < (int)DcStatus.NotOnline &&
                    !doctorList.Exists(d => info.account == d.account))
                {
                    newDoctors.Add(info?.account);
                    PelveNo.Instance.WriteLog("名医在线 NewDoctor.account=" + info?.account, PelveNoTypeEnum.DeBug);
                }
            }

            // 有新上线医生
            if (newDoctors.Count > 0)
            {
                List<FamousDoctor> newDoctorList = new List<FamousDoctor>();
                int rNewDoctor = DradaRio.Service.APPMWebService.Instance.GetFamousDoctorsByAccounts(newDoctors, ref newDoctorList);
                // If the detail call fails, the new accounts are left out, and only doctors
                // already in the list receive statuses below.
                if (rNewDoctor != 0 || newDoctorList == null)
                {
                    PelveNo.Instance.WriteLog(string.Format("FamousDoctorVM 获取多个医生详情失败:{0}", rNewDoctor), PelveNoTypeEnum.DeBug);
                }
                else
                {
                    doctorList.AddRange(newDoctorList);
                    TotalPage = (int)Math.Max(1, Math.Ceiling((double)doctorList.Count / perPageCount));
                }
            }

            // 获取在线医生成功，更新数据
            int index = 0;
            // Doctors are moved to the front in the order of dcStatus, and each gets a queueCount
            // one above the reported queue. For example, list A, B, C with statuses for C then A
            // becomes C, A, B. The break is required because the inner foreach would otherwise
            // continue over a list it has just changed and throw.
            foreach (DoctorStatus info in dcStatus)
            {
                foreach (FamousDoctor doctor in doctorList)
                {
                    if (info.account == doctor.account)
                    {
                        // 置为状态
                        doctor.status = info.status;
                        doctor.queueCount = info.queue + 1;
                        doctorList.Remove(doctor);
                        doctorList.Insert(index, doctor);
                        ++index;
                        break;
                    }
                }
            }            
            }
        }
       
        /// <summary>
        /// Counts and grades are fetched before taking the lock, so other users of doctorLock are
        /// not held up during the service call. Only doctors already in doctorList with a matching
        /// account are updated, and each grade is stored as text.
        /// </summary>
        private void UpdateDoctorInfo() {
            List<APPMWebService.DoctorVariable> variableList = null;
            int rtv = APPMWebService.GetInstance().GetDoctorVariable((int)UpdDoctorVarType.All, ref variableList);
            if (rtv != 0)
            {
                App.OSSLog.Info(string.Format("update doctor busicount grade fail,rtv:{0}", rtv));
                return;
            }
            lock (doctorLock)
            {
            if (variableList != null && variableList.Count > 0)
            {
                foreach (APPMWebService.DoctorVariable item in variableList)
                {
                    FamousDoctor qDoctor = null;
                    qDoctor = doctorList.Find(d => d.account.Equals(item.account));
                    if (qDoctor != null)
                    {
                        qDoctor.busiCount = item.busiCount;
                        qDoctor.grade = item.grade.ToString();
                    }
                }
            }
            }
        }
    }
}
