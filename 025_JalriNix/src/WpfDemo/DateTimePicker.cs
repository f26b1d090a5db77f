/*
 * Holds a date as three separate integer dependency properties, Year, Month and Day, and lets
 * template buttons step each one. OnApplyTemplate finds six optional named buttons and hooks one
 * click handler to each. The handlers read and write the three properties directly, so any binding
 * on them sees every step. Stepping keeps the year at 1970 or later and, as far as each handler
 * checks, keeps the date from passing today, clamping Day to the month's length when Month moves.
 * Month and day wrap within their own range without carrying into the next field.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WpfDemo
{
    /// <summary>
    /// 时间选择控件
    /// </summary>
    [TemplatePart(Name = "PART_Button_YearUp", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_YearDown", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_MonthUp", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_MonthDown", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_DayUp", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Button_DayDown", Type = typeof(Button))]
    public class DateTimePicker : Control
    {
        /// <summary>
        /// 年属性
        /// </summary>
        public static readonly DependencyProperty YearProperty =
            DependencyProperty.Register("Year", typeof(int), typeof(DateTimePicker), new PropertyMetadata(DateTime.Now.Year));

        /// <summary>
        /// 月属性
        /// </summary>
        public static readonly DependencyProperty MonthProperty =
            DependencyProperty.Register("Month", typeof(int), typeof(DateTimePicker), new PropertyMetadata(DateTime.Now.Month));

        /// <summary>
        /// 日属性
        /// </summary>
        public static readonly DependencyProperty DayProperty =
            DependencyProperty.Register("Day", typeof(int), typeof(DateTimePicker), new PropertyMetadata(DateTime.Now.Day));

        /// <summary>
        /// 值属性
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(DateTimePicker));

        /// <summary>
        /// 时间字符串格式属性
        /// </summary>
        public static readonly DependencyProperty DateTimeStringFormatProperty =
            DependencyProperty.Register("DateTimeStringFormat", typeof(string), typeof(DateTimePicker), new PropertyMetadata("yyyy-MM-dd"));

        /// <summary>
        /// 年
        /// </summary>
        public int Year
        {
            // Unless set, this returns the year DateTime.Now gave when the static YearProperty
            // field was initialized, so pickers created on a later day still start from that
            // earlier value; the Month and Day defaults were taken the same way.
            get { return (int)GetValue(YearProperty); }
            set { SetValue(YearProperty, value); }
        }

        /// <summary>
        /// 月
        /// </summary>
        public int Month
        {
            get { return (int)GetValue(MonthProperty); }
            set { SetValue(MonthProperty, value); }
        }

        /// <summary>
        /// 日
        /// </summary>
        public int Day
        {
            get { return (int)GetValue(DayProperty); }
            set { SetValue(DayProperty, value); }
        }

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            // Value is registered without metadata, so it reads null until something sets it.
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// 时间格式化字符串
        /// </summary>
        public string DateTimeStringFormat
        {
            // Defaults to yyyy-MM-dd, a standard .NET custom date format pattern.
            get { return (string)GetValue(DateTimeStringFormatProperty); }
            set { SetValue(DateTimeStringFormatProperty, value); }
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static DateTimePicker()
        {
            // Overriding the default style key makes WPF look up a style keyed by this type,
            // normally from the theme resources, which is where the template with the PART_
            // buttons comes from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePicker),
                new FrameworkPropertyMetadata(typeof(DateTimePicker)));
        }

        /// <summary>
        /// 应用模板时执行
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // 添加增加/减少年/月/日按钮事件
            Button yearUpButton = GetTemplateChild("PART_Button_YearUp") as Button;
            // Each part is optional: a missing part, or one that is not a Button, gives null from
            // the as cast, and that step is then simply not wired.
            Button yearDownButton = GetTemplateChild("PART_Button_YearDown") as Button;
            Button monthUpButton = GetTemplateChild("PART_Button_MonthUp") as Button;
            Button monthDownButton = GetTemplateChild("PART_Button_MonthDown") as Button;
            Button dayUpButton = GetTemplateChild("PART_Button_DayUp") as Button;
            Button dayDownButton = GetTemplateChild("PART_Button_DayDown") as Button;

            if (yearUpButton != null)
                yearUpButton.Click += YearUpButton_Click;
            if (yearDownButton != null)
                yearDownButton.Click += YearDownButton_Click;
            if (monthUpButton != null)
                monthUpButton.Click += MonthUpButton_Click;
            if (monthDownButton != null)
                monthDownButton.Click += MonthDownButton_Click;
            if (dayUpButton != null)
                dayUpButton.Click += DayUpButton_Click;
            if (dayDownButton != null)
                dayDownButton.Click += DayDownButton_Click;
        }

        /// <summary>
        /// 年增加按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YearUpButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            // The year only climbs while it is before the current year, so it can never be stepped
            // past today's year.
            if (Year < DateTime.Now.Year)
            {
                //年增加1
                if (++Year == DateTime.Now.Year)
                {
                    //若月不小于当前月，则月设置为当前月
                    if (Month >= DateTime.Now.Month)
                    {
                        // On arriving at the current year, a month at or after today's month is
                        // pulled back to it, and only then is Day checked against today's day.
                        // Example: with today at month 3 day 10, month 5 day 20 of last year
                        // becomes month 3 day 10, while month 2 day 20 stays as it is.
                        Month = DateTime.Now.Month;
                        //若日大于当前日，则日设置为当前日
                        if (Day > DateTime.Now.Day)
                        {
                            Day = DateTime.Now.Day;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 年减少按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void YearDownButton_Click(object sender, RoutedEventArgs e)
        {
            // 1970 is the lower bound; stepping the year down adjusts neither Month nor Day.
            if (Year > 1970)
                Year--;
        }

        /// <summary>
        /// 月增加按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MonthUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Before the current year the month cycles freely: 12 wraps to 1 without changing
            // Year, and any other month moves up by one. December and January both have 31 days,
            // so the wrap needs no Day clamp.
            if (Year < DateTime.Now.Year)
            {
                if (Month == 12)
                    Month = 1;
                else
                {
                    Month++;

                    // Clamp to the new month's length, e.g. day 31 in month 1 becomes 28 or 29 in
                    // month 2, depending on Year.
                    if (Day > DateTime.DaysInMonth(Year, Month))
                        Day = DateTime.DaysInMonth(Year, Month);
                }
            }
            else if (Month < DateTime.Now.Month)
            {
                // In the current year the month rises only while it is below today's month.
                // Reaching today's month pulls Day back to today's day; otherwise Day is clamped
                // to the month length. At today's month or later, a click does nothing.
                if (++Month == DateTime.Now.Month)
                {
                    if (Day > DateTime.Now.Day)
                        Day = DateTime.Now.Day;
                }
                else if (Day > DateTime.DaysInMonth(Year, Month))
                {
                    Day = DateTime.DaysInMonth(Year, Month);
                }
            }
        }

        /// <summary>
        /// 月减少按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MonthDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (Month == 1)
            {
                // January wraps back to December only when that December is not in the future:
                // either the year is earlier, or the current month is itself 12.
                if (Year < DateTime.Now.Year || DateTime.Now.Month == 12)
                {
                    Month = 12;

                    if (Day > DateTime.DaysInMonth(Year, Month))
                    {
                        Day = DateTime.DaysInMonth(Year, Month);
                    }
                }
            }
            else
            {
                Month--;

                // Example: month 3 day 31 steps to month 2, and Day becomes DaysInMonth(Year, 2),
                // which is 28 or 29.
                if (Day > DateTime.DaysInMonth(Year, Month))
                {
                    Day = DateTime.DaysInMonth(Year, Month);
                }
            }
        }

        /// <summary>
        /// 日增加按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayUpButton_Click(object sender, RoutedEventArgs e)
        {
            // At the month's last day, Day wraps to 1 and Month stays the same. Otherwise Day
            // rises only when the year is earlier, the month is before today's month, or Day is
            // below today's day; once the first test fails, the Year >= part is already true.
            if (Day == DateTime.DaysInMonth(Year, Month))
                Day = 1;
            else if (Year < DateTime.Now.Year || (Year >= DateTime.Now.Year && Month < DateTime.Now.Month) || Day < DateTime.Now.Day)
                Day++;
        }

        /// <summary>
        /// 日减少按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (Day == 1)
            {
                // From day 1 the wrap to the month's last day happens only for an earlier year, a
                // month before today's month, or when today's day number equals the displayed
                // month's length.
                if (Year < DateTime.Now.Year || (Year >= DateTime.Now.Year && Month < DateTime.Now.Month) || DateTime.Now.Day == DateTime.DaysInMonth(Year, Month))
                    Day = DateTime.DaysInMonth(Year, Month);
            }
            else
            {
                Day--;
            }
        }
    }
}
