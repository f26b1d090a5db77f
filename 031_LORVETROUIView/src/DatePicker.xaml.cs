/*
 * Lets the user step a date by year, month or day and exposes it as a yyyy-MM-dd string. The
 * control is its own data context, so every change to DisplayDate raises PropertyChanged and
 * refreshes the three bound number fields.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View
{
    /// <summary>
    /// DatePicker.xaml 的交互逻辑
    /// </summary>
    public partial class DatePicker : UserControl, INotifyPropertyChanged
    {
        public DatePicker()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private DateTime _displayDate = DateTime.Now;
        public DateTime DisplayDate
        {
            get
            {
                return _displayDate;
            }

            set
            {
                _displayDate = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplayDate"));
            }
        }

        public int LimitDays = 30;


        private string _value = DateTime.Now.ToString("yyyy-MM-dd");
        /// <summary>
        /// The getter always rebuilds the string from DisplayDate and drops the time part; the
        /// setter parses with DateTime.Parse, which throws on text it cannot read.
        /// </summary>
        public string Value
        {
            get
            {
                _value = DisplayDate.ToString("yyyy-MM-dd");
                return _value;
            }

            set
            {
                _value = value;
                DisplayDate = DateTime.Parse(_value);
            }
        }

        private void PART_Button_YearDown_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddYears(-1);
        }

        private void PART_Button_YearUp_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddYears(1);
        }

        /// <summary>
        /// AddMonths clamps to the month's last day: 31 March minus one month gives 28 or 29
        /// February, and stepping back up then gives 28 or 29 March, not 31.
        /// </summary>
        private void PART_Button_MonthDown_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddMonths(-1);
        }

        private void PART_Button_MonthUp_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddMonths(1);
        }

        /// <summary>
        /// Day steps roll over months and years, e.g. 1 January minus one day gives 31 December of
        /// the year before.
        /// </summary>
        private void PART_Button_DayDown_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddDays(-1);
        }

        private void PART_Button_DayUp_Click(object sender, RoutedEventArgs e)
        {
            DisplayDate = DisplayDate.AddDays(1);
        }
    }
}
