/*
 * Pages through medical-insurance prescription records for the current store, three per request,
 * filtered by date range and audit type. The date range comes from StartTime/EndTime or from a
 * QueryDateMessage on "OnQueryTheDate"; that handler is registered in OnLoad and removed in
 * OnUnload. RecordSelectedIndex picks one of three RecordTypes, and that item's AuditType goes
 * into the request. Each paging command runs the base paging step first and then GetPrescriptions.
 * GetPrescriptions calls the "getYibaoPresList" trade service, decodes each record's errorResult
 * JSON, and replaces Prescriptions. Failures are logged and reported through "ShowErrorPrompt".
 */
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.ViewMode;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreTia.Utility;
using System.Windows;
using System.Windows.Controls;
using LORVETRO.UI.StepNode;
using GalaSoft.MvvmLight.Messaging;
using LORVETRO.Trade.Interface;
using LORVETRO.APP.IocFactory;
using LORVETRO.Trade.YiBaoService.Entries;
using SyreTia.Log;
using LORVETRO.UI.View.Views.DrugstoreCenter.JiangSuYiBao;
using DradaRio.Prescription;

namespace LORVETRO.UI.View.Views.DrugstoreCenter.JiangSuYiBao
{
    /// <summary>
    /// JiangSuYiBaoPrescriptionListViewModel
    /// </summary>
    public class JiangSuYiBaoPrescriptionListViewModel : PagingViewModel
    {
        private ObservableCollection<YibaoPres> prescriptions ;
        public ObservableCollection<YibaoPres> Prescriptions
        {
            get { return prescriptions; }
            set { prescriptions = value; RaisePropertyChanged(() => Prescriptions); }
        }
        private string startTime = "";
        public string StartTime
        {
            get { return startTime; }
            // The query uses the backing fields, so values restored through these setters take
            // effect on the next fetch.
            set { startTime = value; RaisePropertyChanged(() => StartTime); }
        }
        private string endTime = "";
        public string EndTime
        {
            get { return endTime; }
            set { endTime = value; RaisePropertyChanged(() => EndTime); }
        }
        private int recordSelectedIndex;
        public int RecordSelectedIndex
        {
            get { return recordSelectedIndex; }
            set { recordSelectedIndex = value; RaisePropertyChanged(() => RecordSelectedIndex); }
        }
        List<RecordTypeItem> recordTypes = new List<RecordTypeItem>();
        public List<RecordTypeItem> RecordTypes
        {
            get { return recordTypes; }
            set { recordTypes = value; RaisePropertyChanged(() => RecordTypes); }
        }
        public RelayCommand LoadCommand { get; set; }
        public RelayCommand UnloadCommand { get; set; }
        public RelayCommand SearchCommand { get; set; }
        /// <summary>
        /// 江苏医保处方左滑是否可以进入审方
        /// </summary>
        public bool IsCouldAuditPrescription
        {
            get
            {
                // The configuration file is read each time the property is evaluated. The result
                // is true only when the value is exactly 1; a missing key yields -1, which gives
                // false.
                if (ConfigSetting.GetIntValueOrDefault("\\Config\\Data\\Config.xml", "IsJiangSuMIPrescriptionCanAudit", -1) == 1)
                {
                    return true;
                }
                return false;
            }
        }
        public JiangSuYiBaoPrescriptionListViewModel()
        {
            TotalItemNumber = 0;
            // Three records per page; this size is sent with every request.
            pageSize = 3;
            Prescriptions = new ObservableCollection<YibaoPres>();
            HomeCommand = new RelayCommand(OnClickHomeBtn);
            PrevCommand = new RelayCommand(OnClickPrevBtn);
            NextCommand = new RelayCommand(OnClickNextBtn);
            RefreshCommand = new RelayCommand(OnClickRefreshBtn);
            LoadCommand = new RelayCommand(() => { OnLoad(); });
            UnloadCommand = new RelayCommand(() => { OnUnload(); });
            SearchCommand = new RelayCommand(Search);
            // The list order matters: RecordSelectedIndex indexes it, and the AuditType values 0,
            // 1 and 2 are sent as the filter.
            RecordTypes.Add(new RecordTypeItem("全部", 0));
            RecordTypes.Add(new RecordTypeItem("未审核", 1));
            RecordTypes.Add(new RecordTypeItem("已审核", 2));
        }
        public void OnLoad()
        {
            // Unregistering first means repeated loads do not stack duplicate handlers on the same
            // channel.
            Messenger.Default.Unregister<QueryDateMessage>(this, "OnQueryTheDate", OnQueryTheDate);
            Messenger.Default.Register<QueryDateMessage>(this, "OnQueryTheDate", OnQueryTheDate);

            ReGetPrescriptionsNoChangeCurrentPage();
        }
        public void OnUnload()
        {
            Prescriptions.Clear();
            Messenger.Default.Unregister<QueryDateMessage>(this, "OnQueryTheDate", OnQueryTheDate);
        }
        /// <summary>
        /// 查询处方
        /// </summary>
        public void OnQueryTheDate(QueryDateMessage data)
        {
            // These assignments go to the backing fields, so no PropertyChanged is raised; the new
            // range applies to the next fetch.
            startTime = data.StartDate.ToString(DateTimeHelper.format1);
            endTime = data.EndDate.ToString(DateTimeHelper.format1);
        }
        /// <summary>
        /// Returns the total record count, or 0 after sending an error prompt when the fetch fails.
        /// </summary>
        public int GetPrescriptionsAndSHowError()
        {
            //处方总数
            int totalItemNumber = 0;
            //数据初始化
            if (GetPrescriptions(out totalItemNumber) == false)
            {
                Messenger.Default.Send<string>("获取处方列表失败", "ShowErrorPrompt");
            }
            return totalItemNumber;
        }

        #region 重写分页控制按钮
        /// <summary>
        /// These hide the base methods with `new` rather than overriding them. The commands built
        /// in the constructor bind to these versions, but a call through a PagingViewModel
        /// reference reaches only the base method. The returned count is discarded here, so
        /// TotalItemNumber keeps the value set by the last search or re-fetch.
        /// </summary>
        public new void OnClickHomeBtn()
        {
            base.OnClickHomeBtn();
            GetPrescriptionsAndSHowError();
        }
        public new void OnClickPrevBtn()
        {
            base.OnClickPrevBtn();
            GetPrescriptionsAndSHowError();
        }
        public new void OnClickNextBtn()
        {
            base.OnClickNextBtn();
            GetPrescriptionsAndSHowError();
        }
        public new void OnClickRefreshBtn()
        {
            base.OnClickRefreshBtn();
            GetPrescriptionsAndSHowError();
        }
        #endregion
        /// <summary>
        /// 获取处方记录
        /// </summary>
        /// <param name="totalItemNumber">记录总数</param>
        public bool GetPrescriptions(out int totalItemNumber)
        {
            // The count stays 0 on every failure path.
            totalItemNumber = 0;
            try
            {
                //清除原有数据
                Prescriptions.Clear();
                // The list is cleared first, so a failed fetch leaves it empty. An out-of-range
                // index, or a store id that does not parse as a long, throws and lands in the
                // catch below, which returns false.
                RecordTypeItem selctedRecordItem = RecordTypes[recordSelectedIndex];
                GetYibaoPresListParam param = new GetYibaoPresListParam(CurrentPage,
                   long.Parse(LORVETRO.Trade.RequestCachData.Instance.storeID), startTime, endTime,
                  pageSize, selctedRecordItem.AuditType);

                ITradeInterface tradeInterface = TradeIocFactory.GetTradeServiceInstance() as ITradeInterface;
                var rsp = new Result<YibaoPresListData>();
                // The response is passed by ref and may be replaced by the service, so it is
                // checked for null before use.
                tradeInterface.ExcTrade<GetYibaoPresListParam, Result<YibaoPresListData>>("YiBaoService", "getYibaoPresList", param, ref rsp);
                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog($"获取医保处方数据失败,rsp == null");
                    return false;
                }
                if (rsp.resultCode != 0)
                {
                    PelveNo.Instance.WriteLog($"获取医保处方数据失败,resultCode={rsp.resultCode},msg={rsp.msg}");
                    return false;
                }
                if (rsp.result == null)
                {
                    PelveNo.Instance.WriteLog($"获取医保处方数据失败,rsp.result == null");
                    return false;
                }

                if (rsp.result.result != null && rsp.result.result.Count > 0)
                {
                    for (int i = 0; i < rsp.result.result.Count; i++)
                    {
                        // Each record has its own try, so a malformed errorResult is only logged
                        // and leaves yibaoError unset for that record; the other records are still
                        // decoded.
                        try
                        {
                            string errorResult = rsp.result.result[i].errorResult;
                            if (string.IsNullOrEmpty(errorResult) == false)
                            {
                                rsp.result.result[i].yibaoError = Newtonsoft.Json.JsonConvert.DeserializeObject<YibaoErrorResult>(errorResult);
                            }
                        }
                        catch (Exception exErrorObj)
                        {
                            PelveNo.Instance.WriteLog($"获取医保处方列表数据，转换医保错误对象时异常：",exErrorObj);
                        }
                    }
                }

                // num is the total across all pages, not the number of records on this page.
                totalItemNumber = rsp.result.num;
                // A new collection is assigned, which raises PropertyChanged, only when records
                // came back; otherwise the cleared collection stays in place.
                if (rsp.result.result?.Count > 0)
                {
                    Prescriptions = new ObservableCollection<YibaoPres>(rsp.result.result);
                }
                return true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("获取医保处方数据失败", ex);
            }

            return false;
        }
        private void Search()
        {
            // A search always starts from page 1 and refreshes the total used by paging.
            CurrentPage = 1;
            TotalItemNumber = GetPrescriptionsAndSHowError();
        }

        /// <summary>
        /// 重新获取记录，不改变当前记录页面
        /// </summary>
        public void ReGetPrescriptionsNoChangeCurrentPage()
        {
            // The page is captured before the call and written back after TotalItemNumber is set,
            // so the page number after the call equals the one before it.
            int currPage = CurrentPage;
            TotalItemNumber = GetPrescriptionsAndSHowError();
            CurrentPage = currPage;
        }
    }
    /// <summary>
    /// 记录类型
    /// </summary>
    public class RecordTypeItem
    {
        /// <summary>
        /// Name is the display text shown through RecordTypeItemConvert; AuditType is the filter
        /// value sent in the request.
        /// </summary>
        public string Name { get; set; }
        public int AuditType { get; set; }
        public RecordTypeItem()
        {

        }
        public RecordTypeItem(string name, int auditType)
        {
            this.Name = name;
            this.AuditType = auditType;
        }
    }
}
