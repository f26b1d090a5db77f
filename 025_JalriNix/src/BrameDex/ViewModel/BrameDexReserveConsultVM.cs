/*
 * Holds the state of one reservation: the doctor, ScheduleDays days of schedule starting today, at
 * most one selected half-day slot, the user id found from the phone, and a coupon. Choosing a
 * doctor resets the selection and reloads the schedule. The AM and PM commands move the single
 * selection by setting the chosen slot to 2 and any previously selected slot back to 1. item1,
 * data and userId are plain fields with no change notification.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JalriNix.BrameDex.Common;
using System;
using System.Collections.ObjectModel;

namespace JalriNix.BrameDex.ViewModel
{
    /// <summary>
    /// 藏医预约咨询（BrameDexReserveConsultWindow）：医生的排班、选中的时段、手机号、优惠券和用户 Id。
    /// 排班的 AMChecked/PMChecked：0 无号，1 可约，2 选中。
    /// </summary>
    public class BrameDexReserveConsultVM : ViewModelBase
    {
        /// <summary>
        /// 排班显示的天数
        /// </summary>
        private const int ScheduleDays = 7;

        private TibetanDoctor _tibetanDoctor;
        /// <summary>
        /// 预约的医生；设置后重新取排班
        /// </summary>
        public TibetanDoctor tibetanDoctor
        {
            get { return _tibetanDoctor; }
            set
            {
                // Changing the doctor clears the selected day, the selected slot and the coupon
                // before loading the new schedule, so no selection from the previous doctor
                // survives; no notification is raised for tibetanDoctor itself.
                _tibetanDoctor = value;
                item1 = null;
                data = null;
                Coupon = "";
                // The schedule request runs synchronously inside the setter.
                GetSchedule();
            }
        }

        /// <summary>
        /// 选中的排班日
        /// </summary>
        public ScheduleViewItem1 item1;
        /// <summary>
        /// 选中的时段（上午或下午的排班信息）
        /// </summary>
        public DoctorDutyInfo data;
        /// <summary>
        /// 手机号对应的用户 Id
        /// </summary>
        public string userId;

        private ObservableCollection<ScheduleViewItem1> _data;
        /// <summary>
        /// 排班
        /// </summary>
        public ObservableCollection<ScheduleViewItem1> Data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged(() => Data);
            }
        }

        private string phone;
        /// <summary>
        /// 手机号（去掉空格）；11 位合法号码时取用户 Id
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set
            {
                // Null becomes empty, and spaces are removed before validation.
                phone = (value ?? "").Replace(" ", "");
                // userId is cleared on every change, so an invalid or unresolved number leaves it
                // null.
                userId = null;
                if (phone.Length == 11 && SyreTia.Utility.RegexDeal.CheckPhoneNo(phone))
                    userId = BrameDexPhoneValidateVM.GetUserId(phone);
                RaisePropertyChanged(() => Phone);
            }
        }

        private string coupon;
        /// <summary>
        /// 优惠券号
        /// </summary>
        public string Coupon
        {
            get { return coupon; }
            set
            {
                coupon = value;
                RaisePropertyChanged(() => Coupon);
            }
        }

        private RelayCommand<ScheduleViewItem1> amCheckedCommand;
        public RelayCommand<ScheduleViewItem1> AMCheckedCommand
        {
            get
            {
                return amCheckedCommand ?? (amCheckedCommand = new RelayCommand<ScheduleViewItem1>(s =>
                {
                    // Only a slot with AMChecked above 0 can be chosen (1 available, 2 already
                    // selected); 0 means no slot and is ignored.
                    if (s != null && s.AMChecked > 0)
                    {
                        // The old selection is cleared first, so at most one slot is 2 across all
                        // days and both halves. For example, with Monday PM at 2, choosing Tuesday
                        // AM sets Monday PM to 1 and Tuesday AM to 2.
                        ClearChecked();
                        s.AMChecked = 2;
                        item1 = s;
                        // data holds the chosen half-day's duty info and item1 holds its day.
                        data = s.AmDutyInfo;
                    }
                }));
            }
        }

        private RelayCommand<ScheduleViewItem1> pmCheckedCommand;
        public RelayCommand<ScheduleViewItem1> PMCheckedCommand
        {
            get
            {
                return pmCheckedCommand ?? (pmCheckedCommand = new RelayCommand<ScheduleViewItem1>(s =>
                {
                    // The same rule as the AM command, applied to the afternoon slot.
                    if (s != null && s.PMChecked > 0)
                    {
                        ClearChecked();
                        s.PMChecked = 2;
                        item1 = s;
                        data = s.PmDutyInfo;
                    }
                }));
            }
        }

        private void ClearChecked()
        {
            if (Data == null) return;
            foreach (var d in Data)
            {
                // A slot is demoted to 1, not 0, so the previously selected slot stays selectable.
                if (d.AMChecked == 2) d.AMChecked = 1;
                if (d.PMChecked == 2) d.PMChecked = 1;
            }
        }

        public void GetSchedule()
        {
            // Data is always replaced with a fresh collection. With no doctor it stays empty;
            // otherwise it holds whatever GetSchedule1 put in through ref, starting from
            // DateTime.Now for ScheduleDays days.
            ObservableCollection<ScheduleViewItem1> items = new ObservableCollection<ScheduleViewItem1>();
            if (_tibetanDoctor != null)
                BrameDexWebService.GetInstance().GetSchedule1(DateTime.Now, ScheduleDays, _tibetanDoctor.StaffId.ToString(), ref items);
            Data = items;
        }
    }
}
