/*
 * A modal date picker whose year, month and day labels are stepped by arrow buttons and returned
 * through the static kYear, kMonth and kDay fields when Enter is clicked. The constructor shows
 * today's date and resets those fields, leaving kYear and kMonth null and kDay "10" until Enter
 * overwrites all three, so callers read them after the window closes. SetDate and SetDateSpilt
 * preload the labels from a compact or a dash-separated string. Months and days wrap around, years
 * clamp to a fixed range, and the day limit is 31 for bigMonth months, 29 or 28 for February and
 * 30 otherwise.
 */
using SyreTia.Utility;
using DradaRio;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalriNix
{
    /// <summary>
    /// DateTimePicker.xaml 的交互逻辑
    /// </summary>
    public partial class DateTimePicker : Window
    {
        public static string kYear;
        public static string kMonth;
        public static string kDay;

        /// <summary>
        /// The day buttons give the months listed in bigMonth 31 days.
        /// </summary>
        public int[] bigMonth = { 1, 3, 5, 7, 8, 10, 12 };
        public int[] smallMonth = { 4, 6, 9, 11 };

        public DateTimePicker()
        {
            InitializeComponent();
            // Setting Owner to the main window keeps the picker above that window.
            this.Owner = Application.Current.MainWindow;
            this.Year.Content = System.DateTime.Now.Year.ToString();
            this.Month.Content = System.DateTime.Now.Month.ToString().PadLeft(2, '0');
            this.Day.Content = System.DateTime.Now.Day.ToString().PadLeft(2, '0');
            kDay = null;
            kMonth = null;
            kYear = null;
            kDay = "10";
        }

        /// <summary>
        /// Reads fixed positions of a YYYYMMDD string: characters 0-3, 4-5 and 6-7; a string
        /// shorter than 8 makes Substring throw.
        /// </summary>
        public void SetDate(string date)
        {

            this.Year.Content = date.Substring(0, 4);
            this.Month.Content = date.Substring(4, 2);
            this.Day.Content = date.Substring(6, 2);
        }
        /// <summary>
        /// Needs at least three dash-separated parts; fewer leaves the labels unchanged, and parts
        /// beyond the third are ignored. The parts are used as given, without padding.
        /// </summary>
        public void SetDateSpilt(string date)
        {
            string[] dates = date.Split(new char[] { '-' });
            if (dates.Length < 3)
                return;
            this.Year.Content = dates[0];
            this.Month.Content = dates[1];
            this.Day.Content = dates[2];
        }
        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            Close();
        }

        private void Enter_Click(object sender, RoutedEventArgs e)
        {
            // The static fields are copied from the labels only here; closing through the close
            // handler leaves them as the constructor set them.
            kYear = this.Year.Content.ToString();
            kMonth = this.Month.Content.ToString();
            kDay = this.Day.Content.ToString();
            this.Close();
        }

        private void YearUpBtn(object sender, RoutedEventArgs e)
        {
            int currentYear = Convert.ToInt32(this.Year.Content);
            currentYear++;
            // The year stops at 9999 and does not wrap.
            if (currentYear > 9999)
                currentYear = 9999;
            this.Year.Content = currentYear.ToString();
        }

        private void MonthUpBtn(object sender, RoutedEventArgs e)
        {
            int currentMonth = Convert.ToInt32(this.Month.Content);
            currentMonth++;
            // The month wraps from 12 to 01, and the padding keeps two digits.
            if (currentMonth > 12)
                currentMonth = 1;
            this.Month.Content = string.Format("{0}", currentMonth.ToString().PadLeft(2, '0'));

        }

        private void DayUpBtn(object sender, RoutedEventArgs e)
        {
            // Example: in month 02 of a year divisible by 4, day 29 steps to 30, which exceeds 29
            // and wraps to 01; in other years the wrap comes after 28.
            int currentDay = Convert.ToInt32(this.Day.Content);
            currentDay++;
            int currentMonth = Convert.ToInt32(this.Month.Content);
            if (bigMonth.Contains(currentMonth))
            {

                if (currentDay > 31)
                    currentDay = 1;

            }
            else if (currentMonth == 2)
            {
                int currentYear = Convert.ToInt32(this.Year.Content);
                if (currentYear % 4 == 0)
                {

                    if (currentDay > 29)
                        currentDay = 1;
                }
                else
                {

                    if (currentDay > 28)
                        currentDay = 1;
                }
            }
            else
            {
                if (currentDay > 30)
                    currentDay = 1;
            }
            this.Day.Content = string.Format("{0}", currentDay.ToString().PadLeft(2, '0'));
        }

        private void YearDownBtn(object sender, RoutedEventArgs e)
        {

            int currentYear = Convert.ToInt32(this.Year.Content);
            currentYear--;
            // The year stops at 1970 when stepped down.
            if (currentYear < 1970)
                currentYear = 1970;
            this.Year.Content = currentYear.ToString();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        private void MonthDownBtn(object sender, RoutedEventArgs e)
        {
            int currentMonth = Convert.ToInt32(this.Month.Content);
            currentMonth--;
            if (currentMonth < 1)
                currentMonth = 12;
            this.Month.Content = string.Format("{0}", currentMonth.ToString().PadLeft(2, '0'));


        }

        private void DayDownBtn(object sender, RoutedEventArgs e)
        {
            // Stepping below 1 wraps to the month's last day: 31, 30, or 29 or 28 for February by
            // the same divisible-by-4 test as DayUpBtn.
            int currentDay = Convert.ToInt32(this.Day.Content);
            currentDay--;
            int currentMonth = Convert.ToInt32(this.Month.Content);
            if (bigMonth.Contains(currentMonth))
            {

                if (currentDay < 1)
                    currentDay = 31;

            }
            else if (currentMonth == 2)
            {
                int currentYear = Convert.ToInt32(this.Year.Content);
                if (currentYear % 4 == 0)
                {
                    if (currentDay < 1)
                        currentDay = 29;
                }
                else
                {
                    if (currentDay < 1)
                        currentDay = 28;
                }
            }
            else
            {
                if (currentDay < 1)
                    currentDay = 30;
            }
            this.Day.Content = string.Format("{0}", currentDay.ToString().PadLeft(2, '0'));
        }
    }
}
