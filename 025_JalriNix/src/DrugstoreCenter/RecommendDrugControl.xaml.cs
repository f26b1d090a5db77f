/*
 * Lists prescription records between a start date and an end date and opens a detail window for
 * one of them. The dates come from flow resources. The date button stores the chosen record type
 * and moves the flow to its "选择时间" branch. A tap on a row records that row's item. A
 * "ShowPrescription" message then builds PrescriptionCheckData from the message's item and the
 * tapped item's first drug code, stores both in flow resources and shows the detail window. The
 * handler is registered on Loaded and removed on Unloaded, which also closes the window.
 */
using AnswerCtl;
using BriviNex.Manager;
using SyreTia.DataDefine;
using SyreTia.Utility;
using DradaRio.Flow;
using LORVETRO.Flow.FlowControl;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Views;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// RecommendDrugControl.xaml 的交互逻辑
    /// </summary>
    public partial class RecommendDrugControl : StepNodeBase
    {
        /// <summary>
        /// Reads the "StartDate" flow resource as a string; a missing, empty or non-string value
        /// gives the current date and time.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                DateTime date = DateTime.Now;
                try
                {
                    var temp = GetFlowResource("StartDate") as string;
                    if (!string.IsNullOrEmpty(temp))
                    {
                        DateTime.TryParse(temp, out date);
                    }
                }
                catch (Exception) { }
                return date;
            }
        }
        /// <summary>
        /// Same as StartDate, reading "EndDate".
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                DateTime date = DateTime.Now;
                try
                {
                    var temp = GetFlowResource("EndDate") as string;
                    if (!string.IsNullOrEmpty(temp))
                    {
                        DateTime.TryParse(temp, out date);
                    }
                }
                catch (Exception) { }
                return date;
            }
        }
        /// <summary>
        /// Detail window, reused while it is still visible and closed on Unloaded.
        /// </summary>
        private DrugPicWindow dpw = null;
        /// <summary>
        /// Item of the row tapped last; ShowPrescription does nothing while this is null, and
        /// Loaded clears it.
        /// </summary>
        private RecommendDrugItem recommendDrugItem;
        //数据的时间范围参数
        private const int iDayCount = 30;
        public RecommendDrugControl()
        {
            InitializeComponent();
        }

        public override void InitResource()
        {
            // Only the date part is shown, as year-month-day.
            startDateText.Text = StartDate.ToString("yyyy-MM-dd");
            endDateText.Text = EndDate.ToString("yyyy-MM-dd");
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // Tag is bound to the row's item; the row Grid and its inner StackPanel both use this
            // handler, so either one records the same item.
            RecommendDrugItem value = element.Tag as RecommendDrugItem;

            recommendDrugItem = value;
        }

        private void QueryByDate_Click(object sender, RoutedEventArgs e)
        {
            // The record-type index is saved for the next step before the flow moves on along the
            // "选择时间" condition.
            base.SetFlowResource("DrugSelectType", DrugSelectType.SelectedIndex);
            ConditionNextSkip = "选择时间";
            OnNextRequest();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // On every load both labels show today's date, and the scroll position and the tapped
            // row are reset.
            startDateText.Text = endDateText.Text = DateTime.Now.ToString("yyyy-MM-dd");
            recommendDrugItem = null;
            scroll.ScrollToHome();
            Messenger.Default.Register<RecommendDrugItem>(this, "ShowPrescription", ShowPrescription);
        }

        #region 推荐用药处理

        /// <summary>
        /// 展现处方详情
        /// </summary>
        /// <param name="rsp"></param>
        private void ShowPrescription(RecommendDrugItem rsp)
        {
            if (this.recommendDrugItem == null)
                return;
            // The code comes from the tapped row, while the id, url, optionPharms and status come
            // from the message's item; the last argument is -1.
            var data = new PrescriptionCheckData(rsp.BusiId,
                GetCode(),
                rsp?.url,
                rsp?.optionPharms,
                rsp.status,
                -1
                );
            this.SetFlowResource("RecommendDrugItem", recommendDrugItem);
            this.SetFlowResource("Rsp", rsp);
            this.SetFlowResource("PrescriptionCheckData", data);
            ShowDrugPicWindow(data);
        }

        private void ShowDrugPicWindow(PrescriptionCheckData data)
        {
            // A new window is made only when none exists or the last one is no longer visible;
            // either way InitContext loads the new data and the main window becomes its owner.
            if (dpw == null || !dpw.IsVisible)
                dpw = new DrugPicWindow(data);

            dpw.InitContext(data);
            dpw.Owner = Application.Current.MainWindow;
            dpw.Show();
        }

        private string GetCode()
        {
            // Gives the first drug's code of the tapped row, or null when there is no row or it
            // has no drugs.
            if (recommendDrugItem?.Drugs?.Count() > 0)
                return recommendDrugItem.Drugs[0].code;
            return null;
        }

        #endregion

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<RecommendDrugItem>(this, "ShowPrescription", ShowPrescription);
            Messenger.Default.Unregister<RecommendDrugItem>(this, "ShowPrescription", ShowPrescription);
            dpw?.Close();
        }

        private void scroll_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private void DrugSelectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Index 0 shows selectType and index 1 hides it, keeping its space; other indices
                // leave it as it is. The null check covers the handler running before that field
                // is set.
                if (selectType != null)
                {
                    if (DrugSelectType.SelectedIndex == 0 && selectType.Visibility != Visibility.Visible)
                    {
                        selectType.Visibility = Visibility.Visible;
                    }
                    else if (DrugSelectType.SelectedIndex == 1 && selectType.Visibility == Visibility.Visible)
                    {
                        selectType.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch(Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog($"DrugstoreCenterControl.xaml.cs DrugSelectType_SelectionChanged", SyreTia.Log.PelveNoTypeEnum.Ins);
            }
        }
    }
    /// <summary>
    /// Maps record types to list indices: 0→1, 1→2, 2→3, 3→0 and -1→4; any other int, or a value
    /// that is not an int, gives 0.
    /// </summary>
    public class IndexToRecordTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int intdex = 0;
            try
            {
                int type = (int)value;
                if (type == 0)
                    intdex = 1;
                else if (type == 1)
                    intdex = 2;
                else if (type == 2)
                    intdex = 3;
                else if (type == 3)
                    intdex = 0;
                else if (type == -1)
                    intdex = 4;
            }
            catch (Exception) { }
            return intdex;
        }

        /// <summary>
        /// Reverses Convert, so index 3 gives type 2 and index 4 gives -1; an unknown index, or a
        /// value that is not an int, gives 3.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int intdex = 3;
            try
            {
                int type = (int)value;
                if (type == 0)
                    intdex = 3;
                else if (type == 1)
                    intdex = 0;
                else if (type == 2)
                    intdex = 1;
                else if (type == 3)
                    intdex = 2;
                else if (type == 4)
                    intdex = -1;
            }
            catch (Exception) { }
            return intdex;
        }
    }
}
