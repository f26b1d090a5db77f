/*
 * Pages a list of entries waiting for consultation, fetched from YiBaoService, into an observable
 * collection bound to the view. Load resets to page 1, previous and next move the page index
 * within 1..SumPageCount, and refresh reloads the current page; each ends in GetWaitPresList. That
 * method calls the service on a background task, then on the UI thread clears WaitConsults,
 * recomputes the page count, refills the list and broadcasts a completion message. PageSize is
 * fixed at construction from the primary screen width.
 */
using DradaRio.Service;
using LORVETRO.Trade.YiBaoService.Entries;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace LORVETRO.UI.View.ViewMode.HuNanMedicalInsurance
{
    public class HuNanYBHomeViewModel : ViewModelBase
    {
        /// <summary>
        /// GetWaitPresList clears and refills this same instance rather than assigning a new one.
        /// </summary>
        private ObservableCollection<WaitConsultPatientModel> waitConsults = new ObservableCollection<WaitConsultPatientModel>();

        #region 属性

        public ObservableCollection<WaitConsultPatientModel> WaitConsults
        {
            get { return waitConsults; }
            set
            {
                waitConsults = value;
                this.RaisePropertyChanged(() => this.WaitConsults);
            }
        }

        private uint curPageIndex = 1;
        public uint CurPageIndex
        {
            get { return curPageIndex; }
            set
            {
                curPageIndex = value;
                this.RaisePropertyChanged(() => this.CurPageIndex);
            }
        }

        /// <summary>
        /// Derived from the service total by ceiling division; stays 0 until a non-null response
        /// arrives.
        /// </summary>
        private uint sumPageCount;
        public uint SumPageCount
        {
            get { return sumPageCount; }
            set
            {
                sumPageCount = value;
                this.RaisePropertyChanged(() => this.SumPageCount);
            }
        }

        /// <summary>
        /// The 10 here is replaced in the constructor, and the setter raises no change
        /// notification.
        /// </summary>
        private uint pageSize = 10;
        public uint PageSize 
        { 
            get { return pageSize; }
            set { pageSize = value; }
        }

        #endregion

        #region 命令

        public RelayCommand PrevCommand { get; set; }

        public RelayCommand NextCommand { get; set; }

        public RelayCommand RefreshCommand { get; set; }

        public RelayCommand LoadCommand { get; private set; }

        #endregion

        #region 构造

        public HuNanYBHomeViewModel()
        {
            PrevCommand = new RelayCommand(() =>
               {
                   OnClickPrevBtn();
               });

            NextCommand = new RelayCommand(() =>
            {
                OnClickNextBtn();
            });

            RefreshCommand = new RelayCommand(() =>
            {
                OnClickRefreshBtn();
            });

            LoadCommand = new RelayCommand(() => {
                OnLoad();
            });

            // A width of exactly 1366 already gets 12 rows per page; anything narrower gets 8.
            if (System.Windows.SystemParameters.PrimaryScreenWidth >= 1366)
            {
                this.PageSize = 12;
            }
            else
            {
                this.PageSize = 8;
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 点击上一页按钮
        /// </summary>
        public void OnClickPrevBtn()
        {
            // CurPageIndex is unsigned, so this guard also keeps it from wrapping below zero.
            if (this.CurPageIndex <= 1)
            {
                return;
            }

            this.CurPageIndex--;
            GetWaitPresList();
        }

        /// <summary>
        /// 点击下一页按钮
        /// </summary>
        public void OnClickNextBtn()
        {
            // While SumPageCount is 0, after OnLoad or for an empty total, index 1 >= 0 and the
            // click does nothing.
            if (this.CurPageIndex >= this.SumPageCount)
            {
                return;
            }
            this.CurPageIndex++;
            GetWaitPresList();
        }

        /// <summary>
        /// 点击刷新按钮
        /// </summary>
        public void OnClickRefreshBtn()
        {
            GetWaitPresList();
        }

        public void OnLoad()
        {
            this.CurPageIndex = 1;
            // Zeroing the count first blocks NextCommand until the new total arrives.
            this.SumPageCount = 0;
            this.GetWaitPresList();
        }

        private void GetWaitPresList()
        {
            // CurPageIndex and PageSize are read when the task runs, not when it is queued.
            // Overlapping calls each replace the whole list, so the last callback to reach the UI
            // thread wins.
            Task taskGetWaitPresList = Task.Factory.StartNew(() =>
             {
                 YiBaoWaitPresListData yiBaoWaitPresListRsp = new YiBaoWaitPresListData();
                 YiBaoService.Instance.GetYiBaoShowWaitPresList((int)CurPageIndex, (int)this.PageSize, ref yiBaoWaitPresListRsp);
                 DispatcherHelper.CheckBeginInvokeOnUI(() =>
                 {
                     lock (this)
                     {
                         WaitConsults.Clear();
                         // The list is already cleared, so a null response leaves an empty page
                         // with the old page count.
                         if (yiBaoWaitPresListRsp != null)
                         {
                             // Ceiling division: a total of 25 with PageSize 12 gives 25/12 = 2,
                             // plus 1 for the remainder, so 3 pages.
                             SumPageCount = Convert.ToUInt32(yiBaoWaitPresListRsp.total) / this.PageSize;
                             if (Convert.ToUInt32(yiBaoWaitPresListRsp.total) % this.PageSize > 0)
                             {
                                 this.SumPageCount++;
                             }
                             yiBaoWaitPresListRsp?.list?.ForEach(p => { WaitConsults.Add(WaitConsultPatientModel.CopyFromDBDto(p)); });
                         }
                         // Sent after every fetch, with or without data, so listeners on this
                         // token learn the list is ready.
                         Messenger.Default.Send<string>("", "GetYiBaoShowWaitPresListEnd");
                     }
                 });
             });
        }

        /// <summary>
        /// Appends one converted entry without clearing the list or touching page counts.
        /// </summary>
        private void SetWaitPresList(YiBaoWaitPres p)
        {
            WaitConsults.Add(WaitConsultPatientModel.CopyFromDBDto(p));
        }

        #endregion

    }
}
