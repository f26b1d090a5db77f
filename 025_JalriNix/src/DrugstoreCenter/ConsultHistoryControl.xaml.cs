/*
 * Backs the consultation history page, which lists records for a date range and a record type
 * through ConsultHistoryVM. InitResource resets the range to today and runs the first query, so
 * startDate and endDate are filled before the range picker parses them. Every query goes through
 * vm.GetRecord, with a record type and a fetch method that GetRecordType and GetMethod derive from
 * the selectType index. Clicking a row sends the detail parameters and the fetched detail over the
 * MvvmLight Messenger and then navigates the main frame to ConsultDetail. The dialogs are kept in
 * fields so Unloaded can close them.
 */
using System;

using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Automation;

using Newtonsoft.Json;
using JalriNix.ViewModel;
using LORVETRO.UI.View;
using SyreTia.Log;
using DradaRio.Store;
using LORVETRO.UI.StepNode;
using DradaRio.SysPara;
using LORVETRO.UI.View.Mode;
using LORVETRO.Trade;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// ConsultHistoryControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultHistoryControl : StepNodeBase
    {
        ConsultHistoryVM vm;
        PhoneBindWindow pbw;
        /// <summary>
        /// Remembers the last accepted single date so the picker reopens on it.
        /// </summary>
        string lastSelectedDate = null;
        ConsultHistoryDatePickerWindow datePicker;

        /// <summary>
        /// Current range as yyyy-MM-dd strings; set by LoadedInit and changed only when a picked
        /// range passes every check.
        /// </summary>
        string startDate;
        string endDate;
        DatePickerWindow dtw;
        /// <summary>
        /// Maximum age, in days, of a date that may be queried.
        /// </summary>
        private const int iDayCount = 31;

        public ConsultHistoryControl()
        {
            InitializeComponent();
            // The view model comes from the XAML DataContext; every query below depends on it.
            vm = this.DataContext as ConsultHistoryVM;
        }

        /// <summary>
        /// 根据选择的日期查询
        /// </summary>
        private void QueryByDate_Click2(object sender, RoutedEventArgs e)
        {
            datePicker = new ConsultHistoryDatePickerWindow(lastSelectedDate);
            datePicker.SelectDateCallback += date => {
                // The limit is measured to today at 23:59:59, so a date 30 days back gives about
                // 30.99 days and is accepted, while one 31 days back gives about 31.99 and is
                // rejected: 31 calendar days including today.
                DateTime dt1 = DateTime.Parse(date);
                DateTime dt2 = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                if ((dt2 - dt1).TotalDays <= iDayCount)
                {
                    // Only an accepted date becomes the button text and the remembered date, and
                    // it is queried as both start and end of the range.
                    dateBtn.Content = lastSelectedDate = date;
                    vm.GetRecord(date, date, GetRecordType(), GetMethod());
                }
                else
                {
                    MainWindow.kPromptBox.SetPromptText(string.Format("只能查询{0}天之内指定日期的咨询记录!", iDayCount));
                }
            };
            datePicker.ShowDialog();
        }
        /// <summary>
        /// 选择日期
        /// </summary>
        private void QueryByDate_Click(object sender, RoutedEventArgs e)
        {
            dtw = new DatePickerWindow();
            // DateTime.Parse needs startDate and endDate already set, which LoadedInit does.
            dtw.SetStartDate(DateTime.Parse(this.startDate));
            dtw.SetEndDate(DateTime.Parse(this.endDate));
            dtw.SelectDateCallback += (startDate, endDate) =>
            {
                DateTime dt1 = DateTime.Parse(startDate);
                DateTime dt2 = DateTime.Parse(endDate);
                DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                // Checks run in order: start too old, end before start, then end after today; the
                // first failure shows its message and nothing is queried.
                if ((now - dt1).TotalDays > iDayCount)
                {
                    MainWindow.kPromptBox.SetPromptText($"只能查询{iDayCount}天之内推荐的药品");
                }
                else if ((dt2 - dt1).TotalSeconds < 0)
                {
                    MainWindow.kPromptBox.SetPromptText($"结束时间不能早于开始时间");
                }
                else if ((now - dt2).TotalSeconds >= 0)
                {
                    // A start three days back with an end of today passes every check, so the
                    // range is stored and queried.
                    this.startDate = startDate;
                    this.endDate = endDate;
                    vm.GetRecord(startDate, endDate, GetRecordType(), GetMethod());
                }
                else
                {                   
                    MainWindow.kPromptBox.SetPromptText($"结束时间不能晚于当前时间");
                }
            };
            dtw.ShowDialog();
        }

        /// <summary>
        /// 跳转到详情
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The row's Tag carries its HistoryItem.
                var g1 = sender as Grid;
                var hi = g1.Tag as HistoryItem;
                if (g1.Tag != null )
                {
                    ConsultDetail page = new ConsultDetail();
                    // The detail page receives entry type 0 plus the item's id, code, timing and
                    // doctor type.
                    ConsultDetailParameter dp = new ConsultDetailParameter()
                    {
                        BusiID = hi.BusiId, 
                        EntryType = 0, 
                        StartTime = hi.BusiTime, 
                        Code = hi.Code,
                        Duration = hi.Duration, 
                        DoctorType = hi.DoctorType
                    };
                    // Messages are sent before navigating, and the fetched detail is sent only
                    // when the service returns 0; otherwise the page opens with the parameters
                    // alone.
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(dp, "SendDetailParameter");
                    LORVETRO.Trade.APPMWebService.Entries.ConsultRecordDetail detail = null;
                    if (APPMWebService.GetInstance().QueryConsultRecordDetail(hi.BusiId, ref detail, hi.Code) == 0)
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(detail, "SendDetail");
                    MainWindow.MainFrame.Content = page;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the page stays where it is.
                SyreTia.Log.PelveNo.Instance.WriteLog("ConsultHistoryControl Grid_MouseDown", ex);
            }
        }

        /// <summary>
        /// 绑定手机号按钮写成
        /// </summary>
        private void BintBtn_Click(object sender, RoutedEventArgs e)
        {
            Button bd = sender as Button;
            HistoryItem hi = bd.Tag as HistoryItem;

            pbw = new PhoneBindWindow();
            pbw.busiId = hi.BusiId;
            pbw.code = hi.Code;
            // After a successful bind the row's CanBind is cleared by using hi.Index as the
            // position in vm.PageRecords, so that index must match the row's place in the
            // collection.
            pbw.inputControl.BindSuccessCallback += () => vm.PageRecords[hi.Index].CanBind = false;
            pbw.ShowDialog();
        }


        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closing the dialogs on unload keeps them from outliving the page.
            pbw?.Close();
            datePicker?.Close();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var item = ParasConditionContainer.Instance["KMedicalInsurance"];
            // The insurance item shows only when KMedicalInsurance has at least one condition and
            // its value's text equals the first condition's ifValue.
            MedicalInsuranceItem.Visibility = item != null && item.paraConditions != null && item.paraConditions.Count > 0 && item.ParaValue.ToString() == item.paraConditions[0].ifValue ? Visibility.Visible : Visibility.Collapsed;
            // Any KMedicarePrescription value other than 0 shows the item.
            MedicarePrescriptionItem.Visibility = SystemParasContainer.Instance["KMedicarePrescription"] == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        public override void InitResource()
        {
            LoadedInit();
        }

        public void LoadedInit()
        {
            DateTime NowDate = DateTime.Now;
            startDate = NowDate.ToString("yyyy-MM-dd");
            endDate = DateTime.Now.ToString("yyyy-MM-dd");
            // Resetting to index 0 makes the first query use record type 2 with the
            // consult-abstract fetch.
            selectType.SelectedIndex = 0;
            vm.GetRecord(startDate, endDate, GetRecordType(), GetMethod());
            // Returns to the top so a reload does not keep the old scroll position.
            scroll.ScrollToHome();
        }
        private void scroll_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops the window from bouncing when a touch scroll reaches
            // the end of the list.
            e.Handled = true;
        }

        /// <summary>
        /// Maps the selectType index to the service's record type: 0 and 3 give 2, 1 gives 3, 2
        /// gives 4, 4 gives 5, 5 gives 6; any other index, or no control, gives 2.
        /// </summary>
        private int GetRecordType()
        {
            int recordType = 2;
            if (selectType != null)
            {
                if (selectType.SelectedIndex == 1) recordType = 3; else if (selectType.SelectedIndex == 2) recordType = 4;else if (selectType.SelectedIndex == 3) recordType = 2; else if (selectType.SelectedIndex == 4) recordType = 5; else if (selectType.SelectedIndex == 5) recordType = 6;
            }
            return recordType;
        }

        public ConsultHistoryVM.GetRecords GetMethod()
        {
            // Index 3 shares type 2 with index 0 but reads from the view model's insurance source
            // instead of the web service.
            if (selectType.SelectedIndex == 3)
            {
                return vm.GetMedicalInsuranceRecord;
            }
            else
            {
                return APPMWebService.GetInstance().GetConsultRecordAbstract;
            }
        }

        private void Bd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement bd = sender as FrameworkElement;
            if (bd != null && bd.Tag != null)
            {
                String tag = bd.Tag.ToString();
                // Tags 0 to 5 repeat the mapping of GetRecordType and GetMethod, but pass null
                // dates and leave startDate and endDate unchanged.
                if (tag == "0") vm.GetRecord(null, null,2, APPMWebService.GetInstance().GetConsultRecordAbstract); else if (tag == "1") vm.GetRecord(null, null, 3, APPMWebService.GetInstance().GetConsultRecordAbstract); else if (tag == "2") vm.GetRecord(null, null, 4, APPMWebService.GetInstance().GetConsultRecordAbstract);  else if (tag == "3") vm.GetRecord(null, null, 2, vm.GetMedicalInsuranceRecord);  else if (tag == "4") vm.GetRecord(null, null, 5, APPMWebService.GetInstance().GetConsultRecordAbstract); else if (tag == "5") vm.GetRecord(null, null, 6, APPMWebService.GetInstance().GetConsultRecordAbstract);
            }
        }
    }
}
