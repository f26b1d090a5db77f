/*
 * Loads consultation history records for a chosen date range and record category, converts them to
 * HistoryItem rows, and shows them five per page. GetRecord clears all state and asks a fetch
 * delegate for ConsultRecordAbstract entries. It keeps the results in Records, then GetPageRecords
 * copies the slice for CurrentPage into PageRecords, which the view binds to. FilterCommand picks
 * the fetch delegate and category through FilterData, while the paging commands only move
 * CurrentPage and reslice. The stored startDateTime and endDateTime carry the date range from one
 * fetch to the next, so changing category keeps the last range.
 */
using SyreTia.Log;
using DradaRio;
using DradaRio.Business;
using LORVETRO.Trade.APPMWebService;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JalriNix.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalriNix.ViewModel
{    
    public class ConsultHistoryVM : ViewModelBase
    {
        /// <summary>
        /// These hold the last date range used by GetRecord, in yyyy-MM-dd form when defaulted.
        /// FilterData passes them back, so switching category refetches the same range.
        /// </summary>
        public string startDateTime;
        public string endDateTime;

        private RelayCommand _hoemCommand;
        public RelayCommand HomeCommand
        {
            get
            {
                return _hoemCommand
                ?? (_hoemCommand = new RelayCommand(
                    () =>
                    {
                        // Going back to the first page only rebuilds PageRecords; Records is not
                        // fetched again.
                        CurrentPage = 1;
                        GetPageRecords();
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
                        // Stopping at page 1 keeps the Skip offset in GetPageRecords from going
                        // negative.
                        if (CurrentPage <= 1)
                            return;
                        CurrentPage--;
                        GetPageRecords();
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
                        // TotalPage is never below 1, so with no records this command does
                        // nothing.
                        if (CurrentPage >= TotalPage)
                            return;

                        CurrentPage++;
                        GetPageRecords();
                    }));
            }
        }

        /// <summary>
        /// 切换类别
        /// </summary>
        private RelayCommand<int> _filterCommand;
        public RelayCommand<int> FilterCommand
        {
            get
            {
                return _filterCommand
                ?? (_filterCommand = new RelayCommand<int>((type) =>
                    {
                        // FilterData runs the fetch synchronously, so by the time the page is
                        // reset below, Records already holds the new category's results.
                        FilterData(type);
                        CurrentPage = 1;
                        GetPageRecords();
                    }));
            }
        }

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

        private int _busiCount = 0;
        public int BusiCount
        {
            get { return _busiCount; }
            set
            {
                _busiCount = value;
                RaisePropertyChanged("BusiCount");
            }
        }

        /// <summary>
        /// This is the page size. The page-count formula in GetRecord divides by the literal 5.0,
        /// so the two must change together.
        /// </summary>
        private const int PerPageCount = 5;
        /// <summary>
        /// Records holds the full result of the last fetch after filtering; PageRecords holds only
        /// the current slice. The shown code clears and refills both collections rather than
        /// replacing them, so a view bound to PageRecords stays attached.
        /// </summary>
        private ObservableCollection<HistoryItem> Records { set; get; }
        public ObservableCollection<HistoryItem> PageRecords { set; get; }

        public ConsultHistoryVM()
        {
            Records = new ObservableCollection<HistoryItem>();
            PageRecords = new ObservableCollection<HistoryItem>();
            // These sample rows fill the list in the designer only; at run time both collections
            // start empty.
            if (IsInDesignModeStatic)
            {
                PageRecords.Add(new HistoryItem() { BusiTime = "2018-01-12", Duration = "0分56秒", DoctorName = "李明", DoctorTitle = "主治医生", DoctorDpmtName = "全科", CanBind = true });
                PageRecords.Add(new HistoryItem() { BusiTime = "2018-01-12", Duration = "0分56秒", DoctorName = "李明", DoctorTitle = "主治医生", DoctorDpmtName = "全科", CanBind = false });
                PageRecords.Add(new HistoryItem() { BusiTime = "2018-01-12", Duration = "0分56秒", DoctorName = "李明", DoctorTitle = "主治医生", DoctorDpmtName = "全科", CanBind = false });
            }
        }

        /// <summary>
        /// Rebuilds PageRecords from Records for CurrentPage. With 12 records and CurrentPage 3,
        /// Skip(10).Take(5) yields 2 items whose Index becomes 0 and 1, so Index is the position
        /// within the page, not within Records.
        /// </summary>
        private void GetPageRecords()
        {
            PageRecords.Clear();
            if (Records.Count == 0)
                return;

            int index = 0;
            foreach (var item in Records.Skip((CurrentPage - 1) * PerPageCount).Take(PerPageCount))
            {
                PageRecords.Add(item);
                item.Index = index++;
            }
        }

        /// <summary>
        /// 全部记录
        /// </summary>
        public delegate int GetRecords(string startDate, string endDate, int type, ref List<ConsultRecordAbstract> abstractList);

        /// <summary>
        /// Fetches records through getRecords and resets paging. An empty startDate or endDate
        /// falls back to the stored value, and if that is also empty, to today's date, so a first
        /// call with no dates asks for today only. The type is passed to the delegate and also
        /// decides the authPic filter below.
        /// </summary>
        public void GetRecord(string startDate, string endDate, int type, GetRecords getRecords)
        {
            if (string.IsNullOrEmpty(startDate))
            {
                if (string.IsNullOrEmpty(startDateTime))
                {
                    startDateTime = DateTime.Now.ToString("yyyy-MM-dd");
                }
            }
            else
            {
                startDateTime = startDate;
            }

            if (string.IsNullOrEmpty(endDate))
            {
                if (string.IsNullOrEmpty(endDateTime))
                {
                    endDateTime = DateTime.Now.ToString("yyyy-MM-dd");
                }
            }
            else
            {
                endDateTime = endDate;
            }

            // State is cleared before the fetch, so a failed or empty fetch leaves an empty list
            // on page 1 of 1 instead of the previous results.
            Records.Clear();
            PageRecords.Clear();
            BusiCount = 0;
            CurrentPage = TotalPage = 1;

            List<ConsultRecordAbstract> recordList = null;
            // A nonzero return is treated as an error code; recordList is only read when it is
            // zero.
            int error = getRecords(startDateTime, endDateTime, type, ref recordList);
            if (error != 0)
            {
                App.OSSLog.Info(string.Format("获取咨询记录失败, errorCode:{0}", error));
                // CheckBeginInvokeOnUI runs the prompt directly when already on the UI thread and
                // queues it to the dispatcher otherwise.
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {                    
                    MainWindow.kPromptBox.SetPromptText("获取咨询历史记录失败");
                });
                return;
            }

            // A successful call that returns a null list leaves the cleared, empty state.
            if (recordList == null)
                return;

            foreach (var record in recordList)
            {
                var recordVM = HistoryItemAndRecordConvert.RecordToHistoryItem(record);
                // When type is 3, only records whose authPic is exactly the string "1" are kept,
                // and a null authPic drops the record. Every other type keeps all converted
                // records.
                if (type == 3)
                {
                    if ((record.authPic != null) && (record.authPic.Equals("1")))
                    {
                        Records.Add(recordVM);
                    }
                }
                else
                {
                    Records.Add(recordVM);
                }
            }

            BusiCount = Records.Count;
            // The page count rounds up with a floor of 1: 12 records give Ceiling(2.4) = 3 pages,
            // and 0 records give 1.
            TotalPage = (int)Math.Max(1, Math.Ceiling(BusiCount / 5.0));
            GetPageRecords();
        }

        /// <summary>
        /// 医保
        /// </summary>
        public int GetMedicalInsuranceRecord(string startDate, string endDate, int type, ref List<ConsultRecordAbstract> abstractList) 
        {
            // This method matches the GetRecords delegate, so GetRecord can use it in place of the
            // web service method. It sends the date range and type to the "getSdMedicareBusiness"
            // operation of "APPMWebService" through the trade interface.
            ITradeInterface tool = LORVETRO.APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;
            QueryConsultRecordAbstractParam reqEntry = new QueryConsultRecordAbstractParam();
            reqEntry.startTime = startDate;
            reqEntry.endTime = endDate;
            reqEntry.type = type;
            LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<ConsultRecordAbstract>> rspResult = new LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<List<ConsultRecordAbstract>>();
            try
            {
                tool.ExcTrade("APPMWebService", "getSdMedicareBusiness", reqEntry, ref rspResult);
                if (rspResult != null)
                {
                    // abstractList is assigned before the result code is checked, so the caller
                    // receives whatever list came back even on a nonzero code; GetRecord ignores
                    // that list in that case.
                    abstractList = rspResult.result;
                    int result= Convert.ToInt32(rspResult.resultCode);
                    if (result != 0)
                    {
                        SyreTia.Log.PelveNo.Instance.WriteLog("MedicalInsuranceWaitStep CallingInterface msg=" + rspResult.msg, SyreTia.Log.PelveNoTypeEnum.DeBug);
                    }
                    return result;
                }
                SyreTia.Log.PelveNo.Instance.WriteLog("MedicalInsuranceWaitStep CallingInterface rsp==null", SyreTia.Log.PelveNoTypeEnum.DeBug);
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("MedicalInsuranceWaitStep CallingInterface ", ex, SyreTia.Log.PelveNoTypeEnum.DeBug);
            }
            // A null response or any exception, including one thrown while converting resultCode,
            // ends here with -1, which GetRecord reports as a failure.
            return -1;
        }


        /// <summary>
        /// 切换类别
        /// </summary>
        private void FilterData(int type)
        {
            // Maps filter index 0 to 5 to a record category and a fetch function, always reusing
            // the stored date range. Index 3 uses the Drug category with GetMedicalInsuranceRecord
            // instead of the web service method. Any other index is only logged, so Records keeps
            // its previous contents.
            if (type == 0)
            {
                GetRecord(startDateTime, endDateTime, (int)RecordType.Drug, APPMWebService.GetInstance().GetConsultRecordAbstract);                
            }
            else if (type == 1)
            {
                GetRecord(startDateTime, endDateTime, (int)RecordType.Copy, APPMWebService.GetInstance().GetConsultRecordAbstract);                
            }
            else if (type == 2)
            {
                GetRecord(startDateTime, endDateTime, (int)RecordType.Assist, APPMWebService.GetInstance().GetConsultRecordAbstract);
            }
            else if (type == 3)
            {
                GetRecord(startDateTime, endDateTime, (int)RecordType.Drug, GetMedicalInsuranceRecord);
            }
            else if (type == 4)
            {
                GetRecord(startDateTime, endDateTime, (int)RecordType.ThroughTrain, APPMWebService.GetInstance().GetConsultRecordAbstract);
            }
            else if (type == 5)
            {
                GetRecord(startDateTime, endDateTime, (int)RecordType.PushDrug, APPMWebService.GetInstance().GetConsultRecordAbstract);
            }
            else
            {
                PelveNo.Instance.WriteLog("ConsultHistoryVM FilterData 未定义的类型", PelveNoTypeEnum.DeBug);
            }
        }
    }

    /// <summary>
    /// One row of the history list. Of its properties, only CanBind raises PropertyChanged, so only
    /// changes to it after the row is shown reach the view.
    /// </summary>
    public class HistoryItem:GalaSoft.MvvmLight.ObservableObject
    {
        /// <summary>
        /// This is the row's position within the current page, set by GetPageRecords.
        /// </summary>
        public int Index { set; get;    }
        public long BusiId { set; get; }
        public string BusiTime { set; get; }
        public string Duration { set; get; }
        public string DoctorName { set; get; }
        public string DoctorTitle { set; get; }
        public string DoctorDpmtName { set; get; }
        public List<string> Drugs { set; get; }
        public bool CanShowDrug { set; get; }

        private bool _canBind;
        public bool CanBind
        {
            set
            {
                _canBind = value;
                RaisePropertyChanged("CanBind");
            }
            get
            {
                return _canBind;
            }
        }
        public long DoctorType { set; get; }
        public string Code { set; get; }
    }

    public class HistoryItemAndRecordConvert
    {
        /// <summary>
        /// Converts one service record to a row, returning null for a null record. CanBind is true
        /// only when isBinding is 0.
        /// </summary>
        public static HistoryItem RecordToHistoryItem(ConsultRecordAbstract consultRecord)
        {
            HistoryItem historyItem = null;
            if (consultRecord != null)
            {
                historyItem = new HistoryItem();
                historyItem.BusiId = consultRecord.busiId;
                historyItem.CanBind = consultRecord.isBinding == 0 ? true : false;
                historyItem.BusiTime = consultRecord.startTime;
                historyItem.DoctorName = consultRecord.pharmName;
                historyItem.DoctorDpmtName = consultRecord.dpmtName;
                historyItem.DoctorTitle = consultRecord.title;
                historyItem.DoctorType = consultRecord.type;
                historyItem.Code = consultRecord.code;
                // Drugs and CanShowDrug are set only for a non-empty drug list; otherwise Drugs
                // stays null and CanShowDrug stays false.
                if (consultRecord.drugName != null && consultRecord.drugName.Count > 0)
                {
                    historyItem.CanShowDrug = true;
                    historyItem.Drugs = consultRecord.drugName;
                }
                // Both times must be parsable by DateTime.Parse. Minutes come from TotalMinutes
                // truncated and seconds from the Seconds component, so a span of 1 h 2 min 5 s
                // gives "62分05秒". Without both times, Duration stays null.
                if (!string.IsNullOrEmpty(consultRecord.endTime) && !string.IsNullOrEmpty(consultRecord.startTime))
                {
                    TimeSpan span = DateTime.Parse(consultRecord.endTime) - DateTime.Parse(consultRecord.startTime);
                    historyItem.Duration = string.Format("{0}分{1:00}秒", (int)span.TotalMinutes, span.Seconds);
                }
            }
            return historyItem;
        }
    }
}
