/*
 * Lets a user step a date up or down by year, month or day through six templated buttons. Most
 * steps stop the date from passing today and shrink the day when the target month is shorter.
 * Year, Month and Day are separate dependency properties, and each click handler reads
 * DateTime.Now again and adjusts them together. The buttons do nothing until OnApplyTemplate has
 * wired them, which WPF does when the style's template is applied. The two year-button enable
 * flags are plain properties that report changes through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace LORVETRO.UI.View
{
    [TemplatePart(Name = "PART_Button_YearUp", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_YearDown", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_MonthUp", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_MonthDown", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_DayUp", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_DayDown", Type = typeof(Button))]
    public class DateTimePicker : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// DateTime.Now is read once, when the static fields are initialized. A picker created on a
        /// later day of the same process still starts at that first date.
        /// </summary>
        public static readonly DependencyProperty YearProperty = DependencyProperty.Register("Year", typeof(int), typeof(DateTimePicker), new PropertyMetadata(DateTime.Now.Year));
        public static readonly DependencyProperty MonthProperty = DependencyProperty.Register("Month", typeof(int), typeof(DateTimePicker), new PropertyMetadata(DateTime.Now.Month));
        public static readonly DependencyProperty DayProperty = DependencyProperty.Register("Day", typeof(int), typeof(DateTimePicker), new PropertyMetadata(DateTime.Now.Day));
        public static readonly DependencyProperty LimitDaysProperty = DependencyProperty.Register("LimitDays", typeof(int), typeof(DateTimePicker), new PropertyMetadata(0));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(DateTimePicker), new PropertyMetadata());
        public static readonly DependencyProperty DateTimeStringFormatProperty = DependencyProperty.Register("DateTimeStringFormat", typeof(string), typeof(DateTimePicker), new PropertyMetadata(@"yyyy-MM-dd"));

        public event PropertyChangedEventHandler PropertyChanged;


        private bool _yearUpButtonIsEnable = false;
        private bool _yearDownButtonIsEnable = false;

        static DateTimePicker()
        {
            // Makes the control look up its default style, and the PART_ buttons inside it, by the
            // DateTimePicker type key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePicker), new FrameworkPropertyMetadata(typeof(DateTimePicker)));
        }

        public int Year
        {
            get { return (int)this.GetValue(YearProperty); }
            set { this.SetValue(YearProperty, value); }
        }

        public int Month
        {
            get { return (int)this.GetValue(MonthProperty); }
            set { this.SetValue(MonthProperty, value); }
        }

        public int Day
        {
            get { return (int)this.GetValue(DayProperty); }
            set { this.SetValue(DayProperty, value); }
        }

        public int LimitDays
        {
            get { return (int)this.GetValue(LimitDaysProperty); }
            set { this.SetValue(LimitDaysProperty, value); }
        }

        public string Value
        {
            get { return (string)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }


        public string DateTimeStringFormat
        {
            get { return (string)this.GetValue(DateTimeStringFormatProperty); }
            set { this.SetValue(DateTimeStringFormatProperty, value); }
        }

        public bool YearUpButtonIsEnable
        {
            get { return this._yearUpButtonIsEnable; }
            set
            {
                this._yearUpButtonIsEnable = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("YearUpButtonIsEnable"));
                }
            }
        }

        public bool YearDownButtonIsEnable
        {
            get { return this._yearDownButtonIsEnable; }
            set
            {
                this._yearDownButtonIsEnable = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("YearDownButtonIsEnable"));
                }
            }
        }

        /// <summary>
        /// 直接调用OnApplyTemplate也能得到模板
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Every part is optional: a missing part, or one that is not a Button, gives null, and
            // that direction is simply not wired.
            var buttonYearUp = (this.GetTemplateChild("PART_Button_YearUp") as Button);
            var buttonYearDown = (this.GetTemplateChild("PART_Button_YearDown") as Button);
            var buttonMonthUp = (this.GetTemplateChild("PART_Button_MonthUp") as Button);
            var buttonMonthDown = (this.GetTemplateChild("PART_Button_MonthDown") as Button);
            var buttonDayUp = (this.GetTemplateChild("PART_Button_DayUp") as Button);
            var buttonDayDown = (this.GetTemplateChild("PART_Button_DayDown") as Button);

            if (buttonYearUp != null)
            {
                buttonYearUp.Click += YearUpButton_Click;
            }

            if (buttonYearDown != null)
            {
                buttonYearDown.Click += YearDownButton_Click;
            }

            if (buttonMonthUp != null)
            {
                buttonMonthUp.Click += MonthUpButton_Click;
            }

            if (buttonMonthDown != null)
            {
                buttonMonthDown.Click += MonthDownButton_Click;
            }

            if (buttonDayUp != null)
            {
                buttonDayUp.Click += DayUpButton_Click;
            }

            if (buttonDayDown != null)
            {
                buttonDayDown.Click += DayDownButton_Click;
            }
        }

        /// <summary>
        /// Steps the year only while it is below the current year. On reaching the current year, a
        /// month at or past today's month is pulled back to today's month and the day to today's
        /// day. With today at 2024-05-20, 2023-07-31 becomes 2024-05-20.
        /// </summary>
        private void YearUpButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.Year < DateTime.Now.Year)
            {
                if (++this.Year == DateTime.Now.Year)
                {
                    if (this.Month >= DateTime.Now.Month)
                    {
                        this.Month = DateTime.Now.Month;
                        if (this.Day > DateTime.Now.Day)
                        {
                            this.Day = DateTime.Now.Day;
                        }
                    }
                }
                if (this.Day > DateTime.DaysInMonth(this.Year, this.Month))
                {
                    this.Day = DateTime.DaysInMonth(this.Year, this.Month);
                }
            }
        }

        private void YearDownButton_Click(object sender, RoutedEventArgs e)
        {
            // The year never steps below 1970.
            if (this.Year > 1970)
            {
                this.Year--;
                if (this.Day > DateTime.DaysInMonth(this.Year, this.Month))
                {
                    this.Day = DateTime.DaysInMonth(this.Year, this.Month);
                }
            }
        }

        private void MonthUpButton_Click(object sender, RoutedEventArgs e)
        {
            // In an earlier year, December rolls over to January of the next year with the same
            // day, because both months have 31 days, unless that day would pass today.
            if (this.Year < DateTime.Now.Year)
            {
                if (this.Month == 12)
                {
                    this.Month = 1; this.Year++;
                    if (this.Year == DateTime.Now.Year && DateTime.Now.Month == 1 && this.Day > DateTime.Now.Day)
                    {
                        this.Day = DateTime.Now.Day;
                    }
                }
                else
                {
                    // The month is incremented inside the call, so the clamp checks the new month:
                    // 2023-01-31 becomes 2023-02-28.
                    if (this.Day > DateTime.DaysInMonth(this.Year, ++this.Month))
                    {
                        this.Day = DateTime.DaysInMonth(this.Year, this.Month);
                    }
                }
            }
            else
            {
                // In the current year the month advances only while it is before today's month.
                // Reaching today's month caps the day at today's day. With today at 2024-05-20,
                // 2024-04-25 becomes 2024-05-20.
                if (this.Month < DateTime.Now.Month)
                {
                    if (++this.Month == DateTime.Now.Month)
                    {
                        if (this.Day > DateTime.Now.Day)
                        {
                            this.Day = DateTime.Now.Day;
                        }
                    }
                    else
                    {
                        if (this.Day > DateTime.DaysInMonth(this.Year, this.Month))
                        {
                            this.Day = DateTime.DaysInMonth(this.Year, this.Month);
                        }
                    }
                }
            }
        }

        private void MonthDownButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the year button, this has no lower bound: January wraps to December of the
            // previous year.
            if (this.Month == 1)
            {
                this.Month = 12;
                this.Year--;
                if (this.Day > DateTime.DaysInMonth(this.Year, this.Month))
                {
                    this.Day = DateTime.DaysInMonth(this.Year, this.Month);
                }
            }
            else
            {
                this.Month--;
                // Example: 2024-03-31 becomes 2024-02-29, because DaysInMonth(2024, 2) is 29.
                if (this.Day > DateTime.DaysInMonth(this.Year, this.Month))
                {
                    this.Day = DateTime.DaysInMonth(this.Year, this.Month);
                }
            }
        }

        private void DayUpButton_Click(object sender, RoutedEventArgs e)
        {
            // On a month's last day, the step rolls to the first of the next month only when that
            // month is not after today's. With today at 2024-05-20, 2024-04-30 becomes 2024-05-01,
            // while 2024-05-31 stays unchanged.
            if (this.Day == DateTime.DaysInMonth(this.Year, this.Month))
            {
                if (this.Year < DateTime.Now.Year || this.Month < DateTime.Now.Month)
                {
                    this.Day = 1;
                    if (this.Month == 12)
                    {
                        this.Month = 1;
                        this.Year++;
                    }
                    else
                    {
                        this.Month++;
                    }
                }
            }
            else
            {
                // Inside a month, the day advances only while the date is before today. With today
                // at 2024-05-20, 2024-05-19 becomes 2024-05-20 and then stops.
                if (this.Year < DateTime.Now.Year || this.Month < DateTime.Now.Month || this.Day < DateTime.Now.Day)
                {
                    this.Day++;
                }
            }
        }

        private void DayDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.Day == 1)
            {
                if (this.Month == 1)
                {
                    this.Year--;
                    this.Month = 12;
                }
                else
                {
                    this.Month--;
                }
                // Year and Month change before this line, so DaysInMonth measures the month being
                // entered. 2024-03-01 becomes 2024-02-29, and 2024-01-01 becomes 2023-12-31.
                this.Day = DateTime.DaysInMonth(this.Year, this.Month);
            }
            else
            {
                this.Day--;
            }
        }
    }
}
