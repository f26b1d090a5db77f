/*
 * Drives booking a consultation slot with the selected doctor. LoadedCommand clears any selection
 * and fetches the doctor's schedule for page 0; PrevCommand and NextCommand switch between page 0
 * and page 1 only. GetSchedules turns each day returned by the web service into a ScheduleViewItem
 * with AM and PM availability and hourly time lists. Choosing a slot and entering a phone number
 * both recompute CanSubmit, which is true only when the phone passes validation and a day is
 * selected. FamousDoctor must be set before loading, because GetSchedules reads its account.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DradaRio;
using LORVETRO.UI.View.Views.Home;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace JalriNix.ViewModel
{
    using FamousDoctor = DradaRio.FamousDoctor;
    public class ReserveConsultVM : ViewModelBase
    {
        #region Field

        private RelayCommand _prevCommand;
        private RelayCommand _nextCommand;
        private RelayCommand _loadedCommand;
        private RelayCommand<ScheduleViewItem> _amCheckedCommand;
        private RelayCommand<ScheduleViewItem> _pmCheckedCommand;
        private string _phone;
        private bool _canSubmit;
        private bool isPhoneValid;
        private int currentPage;
        /// <summary>
        /// Backing field of ScheduledData. It holds the selected day; which half was chosen is told
        /// by that item's AMChecked or PMChecked flag.
        /// </summary>
        public ScheduleViewItem scheduledData;

        #endregion

        #region Ctor

        public ReserveConsultVM()
        {
            Schedules = new ObservableCollection<ScheduleViewItem>();

            #region 界面设计数据
            // Sample week shown only in the designer, so layouts render without a service call.
            if (IsInDesignModeStatic)
            {
                Schedules.Add(new ScheduleViewItem() { ScheduleDate = "05-21", Week = "星期一", AMCanSchedule = true });
                Schedules.Add(new ScheduleViewItem() { ScheduleDate = "05-22", Week = "星期二", PMCanSchedule = true });
                Schedules.Add(new ScheduleViewItem() { ScheduleDate = "05-23", Week = "星期三", AMCanSchedule = true, PMCanSchedule = true });
                Schedules.Add(new ScheduleViewItem() { ScheduleDate = "05-24", Week = "星期四", AMCanSchedule = true });
                Schedules.Add(new ScheduleViewItem() { ScheduleDate = "05-25", Week = "星期五", PMCanSchedule = true });
                Schedules.Add(new ScheduleViewItem() { ScheduleDate = "05-26", Week = "星期六", AMCanSchedule = true, PMCanSchedule = true });
                Schedules.Add(new ScheduleViewItem() { ScheduleDate = "05-27", Week = "星期日", AMCanSchedule = true, PMCanSchedule = true });
            }
            #endregion
        }

        #endregion

        #region Command

        /// <summary>
        /// 上一周
        /// </summary>
        public RelayCommand PrevCommand
        {
            get
            {
                return _prevCommand ?? (_prevCommand = new RelayCommand(() =>
                {
                    // Paging covers two pages: back works only from page 1 and forward only from
                    // page 0, and any other press fetches nothing.
                    if (currentPage == 1)
                    {
                        currentPage = 0;
                        GetSchedules(currentPage);
                    }
                }));
            }
        }

        /// <summary>
        /// 下一周
        /// </summary>
        public RelayCommand NextCommand
        {
            get
            {
                return _nextCommand ?? (_nextCommand = new RelayCommand(() =>
                {
                    if (currentPage == 0)
                    {
                        currentPage = 1;
                        GetSchedules(currentPage);
                    }
                }));
            }
        }

        /// <summary>
        /// 加载时发生
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get
            {
                return _loadedCommand ?? (_loadedCommand = new RelayCommand(() =>
                {
                    //重置
                    ScheduledData = null;

                    GetSchedules(0);


                }));
            }
        }

        /// <summary>
        /// 上午被选中
        /// </summary>
        public RelayCommand<ScheduleViewItem> AMCheckedCommand
        {
            get
            {
                return _amCheckedCommand ?? (_amCheckedCommand = new RelayCommand<ScheduleViewItem>(
                    (s) =>
                    {
                        // Unavailable halves are ignored. ClearChecked unchecks every day first,
                        // so at most one AM or PM flag is set across Schedules. The message with
                        // token FamousDoctorScheduleChecked tells listeners a slot was picked.
                        if (s.AMCanSchedule)
                        {
                            ClearChecked();
                            s.AMChecked = true;
                            ScheduledData = s;

                            CanSubmit = isPhoneValid && ScheduledData != null;

                            Messenger.Default.Send(true, "FamousDoctorScheduleChecked");
                        }
                    }
                    ));
            }
        }

        public RelayCommand<ScheduleViewItem> PMCheckedCommand
        {
            get
            {
                return _pmCheckedCommand ?? (_pmCheckedCommand = new RelayCommand<ScheduleViewItem>(
                    (s) =>
                    {
                        // Same as the AM case, for the afternoon half: unavailable slots are
                        // ignored, and the previous choice is cleared before this one is marked.
                        if (s.PMCanSchedule)
                        {
                            ClearChecked();
                            s.PMChecked = true;
                            ScheduledData = s;

                            CanSubmit = isPhoneValid && ScheduledData != null;

                            Messenger.Default.Send(true, "FamousDoctorScheduleChecked");
                        }
                    }
                    ));
            }
        }

        #endregion

        #region Property

        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone
        {
            get { return _phone; }
            set
            {
                _phone = value;
                //剔除手机号中间的空格
                _phone = _phone.Replace(" ", "");

                // Only an 11-character value, after spaces are stripped, reaches the pattern
                // check. A 13-character entry with two spaces goes on to the check, while 10
                // digits fail at once. A failing number always clears CanSubmit, even when a day
                // is selected.
                if (_phone.Length == 11)
                {
                    if (SyreTia.Utility.RegexDeal.CheckPhoneNo(_phone))
                    {
                        isPhoneValid = true;
                        // A valid phone is not enough on its own; CanSubmit also needs a chosen
                        // day.
                        CanSubmit = isPhoneValid && ScheduledData != null;
                    }
                    else
                    {
                        isPhoneValid = false;
                        CanSubmit = false;
                    }
                }
                else
                {
                    isPhoneValid = false;
                    CanSubmit = false;
                }
                // The notification carries the value with spaces removed, so a bound text box
                // shows the number without them.
                RaisePropertyChanged("Phone");
            }
        }

        /// <summary>
        /// 能否提交
        /// </summary>
        public bool CanSubmit
        {
            get { return _canSubmit; }
            set
            {
                _canSubmit = value;
                RaisePropertyChanged("CanSubmit");
            }
        }

        /// <summary>
        /// 预约的问诊时间
        /// </summary>
        public ScheduleViewItem ScheduledData
        {
            get
            {
                return scheduledData;
            }
            set
            {
                scheduledData = value;
                this.RaisePropertyChanged(() => this.ScheduledData);
            }
        }
        /// <summary>
        /// 选中的中医专家
        /// </summary>
        public FamousDoctor FamousDoctor { get; set; }

        /// <summary>
        /// 门诊排班
        /// </summary>
        public ObservableCollection<ScheduleViewItem> Schedules { get; set; }

        #endregion

        #region private Method

        /// <summary>
        /// Resets both halves on every day; the slot commands call it before marking a new choice.
        /// </summary>
        private void ClearChecked()
        {
            foreach (var d in Schedules)
            {
                d.AMChecked = d.PMChecked = false;
            }
        }

        private void GetSchedules(int page)
        {
            // The list is emptied before the call, so a failed request leaves an empty schedule
            // and shows a prompt.
            Schedules.Clear();
            List<APPMWebService.ScheduleItem> datas = new List<APPMWebService.ScheduleItem>();
            // The service fills datas through the ref argument. A non-zero return code or a null
            // list is logged and shown as a failure.
            int ret = APPMWebService.GetInstance().GetSchedules(page, FamousDoctor.account, ref datas);
            if (ret != 0 || datas == null)
            {
                App.OSSLog.Error(string.Format("获取排班失败,{0}", ret));
                MainWindow.kPromptBox.SetPromptText("获取排班失败！");
                return;
            }
            foreach (var d in datas)
            {
                ScheduleViewItem model = new ScheduleViewItem();
                // Drops everything up to and including the first hyphen, so a year-month-day
                // string keeps only month and day for display. ScheduleDateLong keeps the full
                // value.
                model.ScheduleDate = d.schedulingTime.Substring(d.schedulingTime.IndexOf('-') + 1);
                model.ScheduleDateLong = d.schedulingTime;
                model.Week = d.week;
                // A half is bookable when its field from the service (mssn for AM, assn for PM) is
                // greater than zero.
                model.AMCanSchedule = d.mssn > 0;
                model.PMCanSchedule = d.assn > 0;
                //具体时间段
                if (!string.IsNullOrEmpty(d.scheduleStatus))
                {
                    List<string> amlist = new List<string>();
                    List<string> pmlist = new List<string>();
                    var array = d.scheduleStatus.ToList();
                    int index = 0;
                    // Each character of scheduleStatus stands for one hour, counted from 0. A '1'
                    // at index i adds the range i:00～i+1:00, to the AM list when i is below 12 and
                    // to the PM list otherwise. For example, '1' at indexes 9 and 14 gives
                    // 9:00～10:00 in AM and 14:00～15:00 in PM.
                    foreach (char c in array)
                    {
                        if (c == '1')
                        {
                            if (index < 12)
                                amlist.Add($"{index}:00～{index + 1}:00");
                            else
                                pmlist.Add($"{index}:00～{index + 1}:00");
                        }

                        index++;
                    }
                    model.AMScheduleTimeList = amlist;
                    model.PMScheduleTimeList = pmlist;
                }
                // Days without a status string are still added, with both time lists left null.
                Schedules.Add(model);
            }
        }
        #endregion
    }
}
