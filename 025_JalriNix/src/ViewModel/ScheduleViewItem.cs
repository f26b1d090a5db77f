/*
 * One day in the booking grid: the display date and weekday, which halves can be booked, which
 * half is currently chosen, and the hourly ranges for each half.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace JalriNix.ViewModel
{
    public class ScheduleViewItem : ObservableObject
    {
        private bool _amChecked;
        private bool _pmChecked;

        /// <summary>
        /// 日期名称 周几
        /// </summary>
        public string Week { get; set; }

        /// <summary>
        /// 日期 月 日
        /// </summary>
        public string ScheduleDate { get; set; }

        /// <summary>
        /// 排班日期 年月日
        /// </summary>
        public string ScheduleDateLong { get; set; }

        public bool AMCanSchedule { get; set; }
        public bool PMCanSchedule { get; set; }

        /// <summary>
        /// Only the two checked flags raise change notifications. Changing any other property after
        /// binding does not refresh the view.
        /// </summary>
        public bool AMChecked
        {
            get { return _amChecked; }
            set
            {
                _amChecked = value;
                RaisePropertyChanged("AMChecked");
            }
        }
        public bool PMChecked
        {
            get { return _pmChecked; }
            set
            {
                _pmChecked = value;
                RaisePropertyChanged("PMChecked");
            }
        }

        public List<string> AMScheduleTimeList { get; set; }

        public List<string> PMScheduleTimeList { get; set; }
    }
}
