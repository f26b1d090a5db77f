/*
 * A flow step page that shows registration history for a date range. Both date boxes start at
 * today. Tapping the date area opens a DatePickerWindow filled with the current dates. A valid
 * choice updates the boxes and asks the RegistrationHistoryVM in DataContext to load the data.
 */
using LORVETRO.UI.StepNode;
using LORVETRO.UI.View;
using JalriNix.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace JalriNix.DrugstoreCenter
{
    /// <summary>
    /// RegistrationHistory.xaml 的交互逻辑
    /// </summary>
    public partial class RegistrationHistory : StepNodeBase
    {
        public RegistrationHistory()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            startTime.Text = DateTime.Now.ToString("yyyy-MM-dd");
            endTime.Text = DateTime.Now.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// A new picker is created on every tap and this field is replaced each time.
        /// </summary>
        private DatePickerWindow dtw ;
        private void Border_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            dtw = new DatePickerWindow();
            // DateTime.Parse throws if the box text is not a date. The boxes are only set in
            // Loaded, which keeps them parseable.
            dtw.SetStartDate(DateTime.Parse(startTime.Text));
            dtw.SetEndDate(DateTime.Parse(endTime.Text));
            dtw.SelectDateCallback += (startDate, endDate) =>
            {
                DateTime start = DateTime.Parse(startDate);
                DateTime end = DateTime.Parse(endDate);
                // If the end date is before the start date, the boxes stay as they are and no
                // query runs. Equal dates are accepted.
                if (DateTime.Compare(end,start) < 0) return; //开始日期不能大于结束日期
                startTime.Text = startDate;
                endTime.Text = endDate;
                GetData(DateTime.Parse(startTime.Text), DateTime.Parse(endTime.Text));
            };
            // ShowDialog blocks until the picker closes, so the callback runs before this method
            // returns.
            dtw.ShowDialog();
        }


        private void GetData(DateTime start, DateTime end)
        {
            // DataContext must be a RegistrationHistoryVM. The as-cast gives null for any other
            // type, and the next line would then throw.
            RegistrationHistoryVM registration = this.DataContext as RegistrationHistoryVM;
            registration.GetData(start, end);
        }

        /// <summary>
        /// 返回：流程上一步
        /// </summary>
        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            OnBackRequest();
        }
    }
}
