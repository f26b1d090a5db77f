/*
 * Shows a paged list of prescription records for one phone number and hands the record the user
 * picks to the next flow step. InitResource runs on entry: it masks the number, decides the page
 * and loads it on the UI thread. GetPhonePres asks the web service for one page and rebuilds the
 * bound collection and the counters. The pager buttons move currentPage and call it again.
 * Clicking a row or its button stores a ConsultDetailParameter as the flow resource
 * "DetailParameter" before asking for the next step.
 */
using LORVETRO.Trade.APPMWebService;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalriNix.PrescriptionBinding
{
    public partial class RecipeDetail : StepNodeBase
    {
        /// <summary>
        /// Starts at 0 and is set to 1 only when isFirst is true, so a return to this step reloads
        /// the page that was last shown.
        /// </summary>
        private int currentPage = 0;
        /// <summary>
        /// Updated only when a page comes back with records, so the Next button uses the last known
        /// count.
        /// </summary>
        private int totalPage = 0;
        public ObservableCollection<GetPhonePresItem> PhonePres { get; set; }
        public string phoneNum { get; set; }

        public bool isFirst { get; set; }

        public RecipeDetail()
            : base()
        {
            InitializeComponent();

            this.DataContext = this;

            PhonePres = new ObservableCollection<GetPhonePresItem>();
        }

        public override void InitResource()
        {
            base.InitResource();

            this.Dispatcher.Invoke(new Action(() =>
            {
                string phone = this.phoneNum;
                // Keeps the first three digits and the tail, so "13812345678" becomes
                // "138****5678". The number needs at least seven characters for Remove(3, 4).
                this.phone.Text = phone.Remove(3, 4).Insert(3, "****");
                if (this.isFirst)
                    currentPage = 1;
                this.isFirst = false;
                // Clears the flag on the property and in the flow resources, so later entries keep
                // the current page instead of going back to page 1.
                this.SetFlowResource("isFirst", false);
                this.current.Text = currentPage.ToString();
                GetPhonePres(currentPage);
            }));
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            OnBackRequest();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The item comes from the sender's Tag, the row object bound in the list template.
            GetPhonePresItem item = btn.Tag as GetPhonePresItem;
            this.SetFlowResource("DetailParameter", new ConsultDetailParameter()
            {
                BusiID = Convert.ToInt64(item.busiId),
                EntryType = 1,
                StartTime = item.startTime,
                Code = item.code
            });
            this.OnNextRequest();
        }
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Grid btn = sender as Grid;
            GetPhonePresItem item = btn.Tag as GetPhonePresItem;
            this.SetFlowResource("DetailParameter", new ConsultDetailParameter()
            {
                BusiID = Convert.ToInt64(item.busiId),
                EntryType = 1,
                StartTime = item.startTime,
                Code = item.code
            });
            this.OnNextRequest();
        }

        private void GetPhonePres(int page, int rows = 5)
        {
            // The list and counters are reset first, so a failed or empty reply shows a count of 0
            // and one page.
            PhonePres.Clear();
            count.Text = "0";
            total.Text = "1";
            GetPhonePresRsp result = null;
            int ret = APPMWebService.GetInstance().GetPhonePres(phoneNum, page, rows, ref result);
            // A negative code is only logged; the result is still checked below.
            if (ret < 0)
                App.OSSLog.Info(string.Format("GetPhonePres failed,rtv:{0}", ret));
            if (result != null && result.result != null && result.result.Count != 0)
            {
                count.Text = result.num.ToString();
                // Rounds up by fives: num = 12 gives 12 / 5 = 2 with remainder 2, so 3 pages.
                totalPage = Convert.ToInt32(result.num % 5 == 0 ? result.num / 5 : result.num / 5 + 1);
                current.Text = currentPage.ToString();
                total.Text = totalPage.ToString();
                result.result.ForEach(x => PhonePres.Add(x));
            }
        }

        private void ButtonHome_Click(object sender, RoutedEventArgs e)
        {
            currentPage = 1;
            GetPhonePres(currentPage);
        }

        private void ButtonPrev_Click(object sender, RoutedEventArgs e)
        {
            // The page is decremented before the call, so the fetch asks for the new page.
            if (currentPage > 1)
                GetPhonePres(--currentPage);
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            if (currentPage < totalPage)
                GetPhonePres(++currentPage);
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            GetPhonePres(currentPage);
        }
    }
}
