/*
 * Shows a paged list of online doctors fetched through the YiBaoService trade, in a dialog sized
 * to its owner window. The window creates a DoctorsViewModel as its DataContext and listens on the
 * default MVVM Light messenger for two string tokens. The view model fetches the list, keeps the
 * full result in AllDoctors and copies one page of eight into the bound Doctors collection. It
 * reports the outcome by sending "OnGetDoctorsFailed" with a message, or "OnGetDoctorsSuccess"
 * with an empty string, and the window shows or hides its error-and-retry area to match. Avatars
 * for the visible page load on background tasks and are assigned back on the UI thread.
 */
using SyreTia.Log;
using DradaRio.Business;
using DradaRio.Doctor;
using DradaRio.Prescription;
using LORVETRO.Trade;
using LORVETRO.Trade.YiBaoService.Entries.ResponeEntry;
using LORVETRO.UI.View.ViewMode;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LORVETRO.UI.View.Views.Home;
using GalaSoft.MvvmLight.Threading;

namespace LORVETRO.UI.View.Views.AllMedicalInsurance.HuNanMedicalInsurance
{
    /// <summary>
    /// DoctorsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DoctorsWindow : Window
    {
        private DoctorsViewModel vm = null;

        public DoctorsWindow()
        {
            InitializeComponent();
            vm = new DoctorsViewModel();
            DataContext = vm;

            // Registration is by token, so only sends that use exactly these token strings, as
            // DoctorsViewModel does, reach the handlers.
            Messenger.Default.Register<string>(this, "OnGetDoctorsFailed", OnGetDoctorsFailed);
            Messenger.Default.Register<string>(this, "OnGetDoctorsSuccess", OnGetDoctorsSuccess);
        }

        ~DoctorsWindow()
        {
            Messenger.Default.Unregister<string>(this, "OnGetDoctorsFailed", OnGetDoctorsFailed);
            Messenger.Default.Unregister<string>(this, "OnGetDoctorsSuccess", OnGetDoctorsSuccess);
        }

        /// <summary>
        /// Unregistering on close stops a closed window from reacting when a later DoctorsViewModel
        /// sends the same tokens on the shared default messenger.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Messenger.Default.Unregister<string>(this, "OnGetDoctorsFailed", OnGetDoctorsFailed);
            Messenger.Default.Unregister<string>(this, "OnGetDoctorsSuccess", OnGetDoctorsSuccess);
            base.OnClosed(e);
        }

        private void OnGetDoctorsFailed(string errorMsg)
        {
            errMsgTextBlock.Text = errorMsg;
            errorAndRetryArea.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The argument is ignored; a success clears any earlier error text and hides the retry
        /// area.
        /// </summary>
        private void OnGetDoctorsSuccess(string errorMsg)
        {
            errMsgTextBlock.Text = "";
            errorAndRetryArea.Visibility = Visibility.Hidden;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Declared with new rather than override, so this sizing runs only when called through a
        /// DoctorsWindow reference. Without an Owner the main window is used; a maximized owner
        /// maximizes this window, otherwise it copies the owner's rendered height and width.
        /// </summary>
        public new bool? ShowDialog()
        {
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
            return base.ShowDialog();
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// 医生界面的ViewModel
    /// </summary>
    public class DoctorsViewModel : LORVETRO.UI.View.ViewMode.PagingViewModel
    {
        /// <summary>
        /// Holds every doctor from the last fetch; Doctors holds only the current page taken from
        /// it.
        /// </summary>
        private List<YiBaoDoctor> AllDoctors { get; set; }
        private ObservableCollection<YiBaoDoctor> doctors;
        public ObservableCollection<YiBaoDoctor> Doctors
        {
            get { return doctors; }
            set
            {
                doctors = value;
                RaisePropertyChanged(() => Doctors);
            }
        }

        private string errorMsg;
        public string ErrorMsg
        {
            get { return errorMsg; }
            set
            {
                errorMsg = value;
                RaisePropertyChanged(() => ErrorMsg);
            }
        }

        public RelayCommand LoadCommand { get; set; }
        public RelayCommand RetryCommand { get; set; }

        public DoctorsViewModel()
        {
            AllDoctors = new List<YiBaoDoctor>();
            Doctors = new ObservableCollection<YiBaoDoctor>();
            HomeCommand = new RelayCommand(OnClickHomeBtn);
            PrevCommand = new RelayCommand(OnClickPrevBtn);
            NextCommand = new RelayCommand(OnClickNextBtn);
            RefreshCommand = new RelayCommand(OnClickRefreshBtn);
            LoadCommand = new RelayCommand(OnLoaded);
            RetryCommand = new RelayCommand(ReGetDoctors);
            // pageSize 8 drives the Skip/Take paging in GetPageData.
            pageSize = 8;
        }

        /// <summary>
        /// 点击首页按钮
        /// </summary>
        public new void OnClickHomeBtn()
        {
            // The base step runs first so that GetPageData reads the CurrentPage it leaves behind;
            // the Prev and Next handlers below follow the same order.
            base.OnClickHomeBtn();
            GetPageData();
        }
        /// <summary>
        /// 点击上一页按钮
        /// </summary>
        public new void OnClickPrevBtn()
        {
            base.OnClickPrevBtn();
            GetPageData();
        }
        /// <summary>
        /// 点击下一页按钮
        /// </summary>
        public new void OnClickNextBtn()
        {
            base.OnClickNextBtn();
            GetPageData();
        }
        /// <summary>
        /// 点击刷新按钮
        /// </summary>
        public new void OnClickRefreshBtn()
        {
            // Refresh fetches the whole list from the service again rather than only redrawing the
            // page, and the fetch resets CurrentPage to 1.
            base.OnClickRefreshBtn();
            ReGetDoctors();
        }

        public void OnLoaded()
        {
            GetDoctorsAndShow();
        }

        public void ReGetDoctors()
        {
            GetDoctorsAndShow();
        }

        /// <summary>
        /// Runs on the calling thread under a lock on the view model, so calls from different
        /// threads take turns. A nonzero result becomes 获取医生失败, with the service text appended
        /// after a colon when there is one; an empty or null list is reported as 没有医生在线. On success
        /// the hospital code goes to ConsultBusinessDmn, and the success message is sent after the
        /// lock is released.
        /// </summary>
        private void GetDoctorsAndShow()
        {
            lock (this)
            {
                // Cleared before the request, so a failed fetch leaves AllDoctors empty rather
                // than holding the previous load.
                AllDoctors.Clear();
                var response = new GetYibaoDoctorsData();
                string errMsg = null;
                var result = GetDoctors(ref response, ref errMsg);
                if (result != 0)
                {
                    errMsg = string.IsNullOrEmpty(errMsg) ? "获取医生失败" : string.Format("获取医生失败:{0}", errMsg);
                    Messenger.Default.Send<string>(errMsg, "OnGetDoctorsFailed");
                    return;
                }
                if (response == null || response.doctors == null || response.doctors.Count == 0)
                {
                    Messenger.Default.Send<string>(string.Format("没有医生在线"), "OnGetDoctorsFailed");
                    return;
                }

                ConsultBusinessDmn.Instance.hospitalCode = response.fixmedinsCode;

                if (response.doctors != null && response.doctors.Count > 0)
                {
                    AllDoctors.AddRange(response.doctors);
                    TotalItemNumber = AllDoctors.Count;
                }
                else
                {
                    TotalItemNumber = 0;
                }
                CurrentPage = 1;
                GetPageData();
            }
            Messenger.Default.Send<string>("", "OnGetDoctorsSuccess");
        }


        /// <summary>
        /// Returns 0 on success and fills data only then. A nonzero ExcTrade code is returned
        /// unchanged and leaves errorMsg untouched. A null response gives -1 with 数据为空; otherwise
        /// errorMsg takes the service msg and resultCode is returned. Any exception, such as
        /// long.Parse failing on a null or non-numeric storeID, is logged and gives -1.
        /// </summary>
        public int GetDoctors(ref GetYibaoDoctorsData data, ref string errorMsg)
        {
            try
            {
                //type 是医保定义的接口类型，对应医保的获取医生列表
                //online为1 医生是否在线
                //storeID 是门店id，其实是给连锁药房的
                //如果是中药方，tcm等于1
                //传入医生职称id
                //传入对应的处方的诊断编号
                //hospitalId 医疗机构id传0，不会出现互联网诊疗的情况
                var req = new Trade.APPMWebService.Entries.RequestEntry.GetDoctorsReq();
                req.type = 1;
                req.online = 1;
                req.storeId = long.Parse(RequestCachData.Instance.storeID);

                req.tcm = PrescriptionData.Instance.realPresType == 1 ? 1 : 0;
                // titleIds stays unset when the list is null or empty, because a null Count makes
                // the comparison false.
                if (DoctorDmn.Instance.professionalTitleIds?.Count > 0)
                {
                    req.titleIds = DoctorDmn.Instance.professionalTitleIds;
                }
                req.diagCodeList = PrescriptionData.Instance.diagCodeList;
                req.hospitalId = "0";
                req.version = 2;
                var itrade = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as LORVETRO.Trade.Interface.ITradeInterface;
                var rsp = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<GetYibaoDoctorsData>();
                var result = itrade.ExcTrade("YiBaoService", "getYibaoDoctors", req, ref rsp);

                if (result != 0)
                {
                    return result;
                }
                if (rsp == null)
                {
                    errorMsg = "数据为空";
                    return -1;
                }

                errorMsg = rsp.msg;

                if (rsp.resultCode == 0)
                {
                    data = rsp.result;
                }
                return rsp.resultCode;
            }
            catch (Exception excp)
            {
                PelveNo.Instance.WriteLog("YiBaoService getYibaoDoctors 获取医生失败。", excp);
                return -1;
            }
        }

        /// <summary>
        /// 获取当前的页面数据
        /// </summary>
        public void GetPageData()
        {
            try
            {
                // Cleared first, so a page past the end shows no doctors rather than the previous
                // page.
                Doctors.Clear();
                ObservableCollection<YiBaoDoctor> temp = null;
                if (AllDoctors != null)
                {
                    // Example: with 20 doctors and CurrentPage 3, Skip(16).Take(8) yields doctors
                    // 17 to 20, four in all.
                    temp = new ObservableCollection<YiBaoDoctor>(AllDoctors.Skip((CurrentPage - 1) * pageSize).Take(pageSize));
                }
                if (temp != null && temp.Count > 0)
                {
                    Doctors = temp;
                    foreach (var doctor in Doctors)
                    {
                        var avatarInfo = doctor;
                        // One task per doctor on the page. A doctor whose AvatarImage is already
                        // set, or who has no avatar address, is skipped.
                        Task.Factory.StartNew(() =>
                        {
                            if (avatarInfo.AvatarImage == null)
                            {
                                if (!string.IsNullOrEmpty(avatarInfo?.avatar))
                                {
                                    BitmapImage image = null;
                                    // The cache is tried first, and the image is downloaded only
                                    // on a miss. It is saved back only when the download succeeds;
                                    // if both steps fail, null is assigned.
                                    if (!DradaRio.ImageCache.Instance.GetImage(avatarInfo.avatar, out image, true))
                                    {
                                        if (DradaRio.ImageCache.Instance.DownloadImage(avatarInfo.avatar, out image))
                                        {
                                            DradaRio.ImageCache.Instance.SaveImage(avatarInfo.avatar, image, true);
                                        }
                                    }
                                    // Freezing lets the BitmapImage built on a worker thread be
                                    // used on the UI thread, where DispatcherHelper makes the
                                    // assignment.
                                    image?.Freeze();
                                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                    {
                                        avatarInfo.AvatarImage = image;
                                    });
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Covers only the synchronous paging; exceptions thrown inside the started tasks
                // do not reach this catch.
                Console.WriteLine(e.Message);
            }
        }
    }
}
