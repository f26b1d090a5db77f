/*
 * A flow step page that lists prescriptions from outside doctors and opens a detail popup on
 * request. The date range and page number are kept as strings in flow resources and parsed here.
 * The search buttons write the page box back to the flow and ask for the next node. Opening a
 * detail needs two steps in this order: tapping an item stores it in recommendDrugItem, then a
 * "ShowPrescription" message, registered on Loaded and unregistered on Unloaded, shows a
 * ThirdDrugPicWindow built from the stored item.
 */
using LORVETRO.Flow.FlowAssemble;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.Imp;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// ThirdPartyPrescription.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdPartyPrescription : StepNodeBase
    {
        /// <summary>
        /// If the resource is missing or empty the result is today. If the text does not parse,
        /// TryParse sets dt to DateTime.MinValue, so the date shown becomes 0001-01-01.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                DateTime dt = DateTime.Now;
                try
                {
                    var date = GetFlowResource("StartDate") as string;
                    if (!string.IsNullOrEmpty(date))
                    {
                        DateTime.TryParse(date, out dt);
                    }
                }
                catch (Exception)
                {
                }
                return dt;
            }
        }
        /// <summary>
        /// Unlike StartDate, only null is checked here, so an empty string goes to TryParse, fails,
        /// and gives DateTime.MinValue instead of today.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                DateTime dt = DateTime.Now;
                try
                {
                    var date = GetFlowResource("EndDate") as string;
                    if (date != null)
                    {
                        DateTime.TryParse(date, out dt);
                    }
                }
                catch (Exception)
                {
                }
                return dt;
            }
        }
        /// <summary>
        /// A missing or empty resource gives page 1, but text that does not parse makes TryParse
        /// set i to 0. For example, "abc" gives 0.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                int i = 1;
                try
                {
                    var res = GetFlowResource("CurrentPage") as string;
                    if (!string.IsNullOrEmpty(res))
                    {
                        int.TryParse(res, out i);
                    }
                }
                catch (Exception)
                {
                }
                return i;
            }
        }
        public ThirdPartyPrescription()
        {
            InitializeComponent();
        }
       
        /// <summary>
        /// 按日期查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryByDate_Click2(object sender, RoutedEventArgs e)
        {
            GoToNextNode();
        }
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryByDate_Click(object sender, RoutedEventArgs e)
        {
            GoToNextNode();
        }
        /// <summary>
        /// The page box text is stored as typed, with no check, before the next node is requested,
        /// so the next step reads it from the flow.
        /// </summary>
        private void GoToNextNode()
        {
            SetFlowResource("CurrentPage", currentPage.Text);
            OnNextRequest();
        }

        /// <summary>
        /// 查看方剂详情
        /// </summary>
        private ThirdDrugPicWindow dpw;
        /// <summary>
        /// The item tapped last. ShowPrescription takes BusiId and the drug code from this item,
        /// not from the message argument.
        /// </summary>
        RecommendDrugItem recommendDrugItem;
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A Tag that is not a RecommendDrugItem sets the field to null, which makes the
                // next ShowPrescription do nothing. A null sender throws, and the error is logged.
                var gr = (sender as FrameworkElement);
                RecommendDrugItem item = gr.Tag as RecommendDrugItem;
                recommendDrugItem = item;
            }
            catch (Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("ConsultHistoryControl Grid_MouseDown", ex);
            }

        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister(this, "ShowPrescription", new Action<RecommendDrugItem>(ShowPrescription));
            Messenger.Default.Unregister(this, "ShowPrescription", new Action<RecommendDrugItem>(ShowPrescription));
            // The detail popup is closed along with the page so it does not stay open on its own.
            dpw?.Close();
        }

        /// <summary>
        /// The date boxes use yyyy-MM-dd. A date that failed to parse shows as 0001-01-01.
        /// </summary>
        public override void InitResource()
        {
            startDateText.Text = StartDate.ToString("yyyy-MM-dd");
            endDateText.Text = EndDate.ToString("yyyy-MM-dd");
        }

        private void Loaded(object sender, RoutedEventArgs e)
        {
            currentPage.Text = CurrentPage.ToString();
            // Every load starts the list at the top.
            scroll.ScrollToHome();
            Messenger.Default.Register<RecommendDrugItem>(this, "ShowPrescription", ShowPrescription);
        }

        private void scroll_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops the window from being dragged when a touch pan
            // reaches the end of the scroll.
            e.Handled = true;
        }

        private void ShowPrescription(RecommendDrugItem rsp)
        {
            if (recommendDrugItem == null) return;
            // The popup is reused while it is visible. A hidden or closed one is replaced with a
            // new instance.
            if (dpw == null || !dpw.IsVisible)
                dpw = new ThirdDrugPicWindow();
            dpw.busiId = recommendDrugItem.BusiId;
            // The code is set only when there is at least one drug, so a reused popup keeps the
            // code from the previous item when the new item has no drugs.
            if (recommendDrugItem?.Drugs != null && recommendDrugItem.Drugs.Count() > 0)
                dpw.code = recommendDrugItem.Drugs[0].code;
            dpw.InitContext(rsp);
            // Setting the main window as owner keeps the popup above it.
            dpw.Owner = Application.Current.MainWindow;
            dpw.Show();
        }
    }
}
