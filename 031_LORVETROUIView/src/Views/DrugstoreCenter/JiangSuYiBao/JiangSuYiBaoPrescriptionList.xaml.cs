/*
 * Shows a step in a page flow that lists medical-insurance prescriptions, lets the user choose a
 * date range, and moves on to a detail, audit or QR-code step. The page creates its own list view
 * model as DataContext. It keeps its state in flow resources rather than fields: the dates,
 * current page, record-type index and a ReGetRecord flag are written before leaving and read back
 * in InitResource when the page is shown again. A valid date range is saved and broadcast as a
 * QueryDateMessage on "OnQueryTheDate", which the view model listens on. Each row action finds its
 * YibaoPres through the Tag of the clicked element.
 */
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LORVETRO.UI.StepNode;
using DradaRio.Prescription;
using LORVETRO.UI.View.Views.DrugstoreCenter.JiangSuYiBao;
using LORVETRO.Trade.YiBaoService.Entries;
using SyreTia.Log;
using Newtonsoft.Json;
using SyreTia.Utility;
using LORVETRO.APP.IocFactory;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.UI.View.Views.Common.Prompt;

namespace LORVETRO.UI.View.Views.DrugstoreCenter.JiangSuYiBao
{
    /// <summary>
    /// 查看处方 调用方法 setProperty name: startDate value: 2020-01-01 00:00:00 
    /// </summary>
    public partial class JiangSuYiBaoPrescriptionList : StepNodeBase
    {
        /// <summary>
        /// The range shown in the date picker. It is restored in InitResource and overwritten by
        /// every picker choice, even one that is then rejected.
        /// </summary>
        DateTime startDate, endDate;
        /// <summary>
        /// Longest allowed span, in days, between the start and the end of a query.
        /// </summary>
        private const int iDayCount = 31;
        /// <summary>
        /// Kept so that only one picker is open at a time and so that it can be closed when the
        /// page unloads.
        /// </summary>
        private DatePickerWindow dtw;
        JiangSuYiBaoPrescriptionListViewModel vm=null;
        /// <summary>
        /// 是否重新获取记录,true 表示重新获取
        /// </summary>
        public bool IsReGetRecord {
            // Returns false when the flow resource is missing, and also when the stored value is
            // not a bool, because the failing cast is caught.
            get
            {
                bool isReGet = false;
                try
                {
                    object obj = GetFlowResource("ReGetRecord");
                    if (obj != null)
                    {
                        isReGet = (bool)obj;
                    }
                }
                catch (Exception)
                {
                }
                return isReGet;
            }
            set
            {
                SetFlowResource("ReGetRecord", value);
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public JiangSuYiBaoPrescriptionList()
        {
            InitializeComponent();
            vm = new JiangSuYiBaoPrescriptionListViewModel();
            this.DataContext = vm;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Any picker that is still open is closed before a new one replaces it.
            if (dtw != null)
            {
                dtw.Close();
            }
            dtw = new DatePickerWindow();
            dtw.SetStartDate(startDate);
            dtw.SetEndDate(endDate);
            // The end date is pushed to 23:59:59 so the whole end day is included. For example,
            // start 2020-01-01 with end 2020-01-31 gives 30.99 days and passes, while end
            // 2020-02-01 gives 31.99 days and is rejected.
            dtw.SelectDateCallback += (start, end) => {
                startDate = DateTime.Parse(start);
                endDate = DateTime.Parse(end);
                endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
                // Because "now" is the end of today, any end date on today passes; only days after
                // today fail.
                DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                // The checks run in order: reversed range, future end, then span too long. The
                // first one that fails shows its error, and nothing is saved or sent.
                if ((endDate - startDate).TotalSeconds < 0)
                {
                    Messenger.Default.Send<string>("结束时间不能早于开始时间", "ShowErrorPrompt");
                    return;
                }
                else if ((now - endDate).TotalSeconds < 0)
                {
                    Messenger.Default.Send<string>("结束时间不能晚于当前时间", "ShowErrorPrompt");
                    return;
                }
                else if ((endDate - startDate).TotalDays > iDayCount)
                {
                    Messenger.Default.Send<string>($"只能查询{iDayCount}天的处方数据", "ShowErrorPrompt");
                    return;
                }
                QueryDateMessage message = new QueryDateMessage();
                message.StartDate = startDate;
                message.EndDate = endDate;

                // The dates are stored as formatted text, which InitResource parses back with
                // DateTime.TryParse when the page returns.
                this.SetFlowResource("startDate", startDate.ToString(DateTimeHelper.format1));
                this.SetFlowResource("endDate", endDate.ToString(DateTimeHelper.format1));
                // The view model's handler only copies the dates into its query fields; the list
                // is reloaded on the next search or paging action.
                Messenger.Default.Send<QueryDateMessage>(message, "OnQueryTheDate");
            };
            dtw.ShowDialog();
        }
        private void StepNodeBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (dtw != null)
            {
                dtw.Close();
            }
        }
        /// <summary>
        /// 跳转到处方展示的页面
        /// </summary>
        void GoToPrescriptionDetail(string presId)
        {
            // A null, empty or whitespace-only id shows both an error message and a prompt window,
            // and the flow does not advance.
            if (string.IsNullOrEmpty(presId?.Trim()))
            {
                Messenger.Default.Send<string>("处方Id为空", "ShowErrorPrompt");
                PromptWindow4.Instance.SetPromptText("没有处方id,不能查看处方。");
                return;
            }
            // If the id does not parse, TaskLongId becomes 0, while the raw string is still stored
            // as TaskId.
            long presLongId = 0;
            long.TryParse(presId, out presLongId);
            DradaRio.Prescription.PrescriptionData.Instance.TaskLongId = presLongId;
            ////预设本地流程参数
            this.SetFlowResource("TaskId", presId);

            this.GoToNext();
            return;
        }
        /// <summary>
        /// Saves the page number and record-type index so that InitResource can restore them when
        /// the flow returns here. When next is null or empty, ConditionNextSkip is left unchanged.
        /// </summary>
        private void GoToNext(string next = null)
        {
            if (!string.IsNullOrEmpty(next))
                this.ConditionNextSkip = next;
            // The page number is stored as text and read back later with int.TryParse.
            this.SetFlowResource("CurrentPage", vm?.CurrentPage + "");
            this.SetFlowResource("RecordSelectedIndex", vm.RecordSelectedIndex);
            this.OnNextRequest();
        }
        /// <summary>
        /// Restores the query state from flow resources each time the step is entered.
        /// </summary>
        public override void InitResource()
        {
            base.InitResource();
            //预设本地流程参数
            if(vm!=null)
            {
                int currentPage = -1;
                vm.StartTime = GetFlowResource("startDate") as string;
                vm.EndTime = GetFlowResource("endDate") as string;
                //开始时间默认为今天零点
                if (string.IsNullOrEmpty(vm?.StartTime)||!DateTime.TryParse(vm.StartTime, out startDate))
                {
                    startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                }
                //默认今天
                if (string.IsNullOrEmpty(vm?.EndTime)||!DateTime.TryParse(vm.EndTime, out endDate))
                {
                    endDate = DateTime.Now;
                }
                int recordSelectedIndex = -1;
                // A missing or unparseable index falls back to 0, the first record type.
                vm.RecordSelectedIndex = int.TryParse(GetFlowResource("RecordSelectedIndex") + "", out recordSelectedIndex) ? recordSelectedIndex : 0;
                //重设当前页数
                if (IsReGetRecord)
                {
                    //重新获取记录
                    vm.ReGetPrescriptionsNoChangeCurrentPage();
                    IsReGetRecord = false;
                }
                else
                {
                    int currPage = int.TryParse(GetFlowResource("CurrentPage") + "", out currentPage) ? currentPage : 1;
                    vm.CurrentPage = currPage > 0 ? currPage : 1;
                }
            }
        }
        public override void ClearResource()
        {
            base.ClearResource();
        }

        #region 西药处方记录
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Sender and Tag are checked in turn; a null at either point is logged and the click
            // is ignored.
            var element = sender as FrameworkElement;
            if (element == null)
            {
                PelveNo.Instance.WriteLog("江苏医保，查看处方单,element == null");
                return;
            }
            YibaoPres itm_pres = element.Tag as YibaoPres;
            if (itm_pres == null)
            {
                PelveNo.Instance.WriteLog("江苏医保，查看处方单,pres == null");
                return;
            }
            GoToPrescriptionDetail(itm_pres.presId);
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tapping a row starts an audit only when the configuration flag allows it; otherwise
            // the tap does nothing.
            if (vm.IsCouldAuditPrescription == false)
            {
                return;
            }

            FrameworkElement fe = sender as FrameworkElement;
            if (fe == null || fe.Tag == null)
            {
                return;
            }
            YibaoPres itm_pres = fe.Tag as YibaoPres;
            if (itm_pres == null)
            {
                return;
            }

            long taskId = 0;
            // The id must parse as a long. It is stored as the task id and wrapped in a
            // PrescriptionCheckData of the JiangSuYiBao type before the flow branches to the audit
            // step.
            if (string.IsNullOrEmpty(itm_pres.presId) || !long.TryParse(itm_pres.presId, out taskId))
            {
                PromptWindow4.Instance.SetPromptText("缺少id");
                return;
            }
            DradaRio.Prescription.PrescriptionData.Instance.TaskLongId = taskId;
            PrescriptionCheckData data = new PrescriptionCheckData(taskId, null, null, null, -1, -1);
            data.prescriptionCheckType = PrescriptionCheckType.JiangSuYiBao;
            SetFlowResource("PrescriptionCheckData", data);
            GoToNext("审方");
        }

        private void QrcodeShowBtn_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe == null || fe.Tag == null)
            {
                return;
            }
            YibaoPres itm_pres = fe.Tag as YibaoPres;
            if (itm_pres == null)
            {
                return;
            }

            long taskId = 0;
            if (string.IsNullOrEmpty(itm_pres.presId) || !long.TryParse(itm_pres.presId, out taskId))
            {
                PromptWindow4.Instance.SetPromptText("缺少处方ID");
                return;
            }
            // The work is queued on the UI dispatcher, so it runs after this handler returns. It
            // encodes the id's text as a 128×128 QR image, stores it as "QrcodeImage", and
            // branches to the QR-code step.
            DispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                ImageSource png = QrcodeHelper.CreateQrCode(taskId.ToString(), 128, 128);
                this.SetFlowResource("QrcodeImage", png);

                //跳转
                ConditionNextSkip = "处方列表-二维码";
                OnNextRequest();
            }));
        }
        #endregion 
    }
    #region 事件消息
    /// <summary>
    /// 查询数据 筛选触发的查询事件
    /// </summary>
    public class QueryDateMessage
    {
        /// <summary>
        /// The sender has already set EndDate to 23:59:59 on the chosen end day.
        /// </summary>
        public System.DateTime StartDate { get; set; }
        public System.DateTime EndDate { get; set; }
    }
    #endregion
}
