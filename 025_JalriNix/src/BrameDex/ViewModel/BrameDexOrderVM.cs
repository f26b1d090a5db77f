/*
 * Loads a user's reserved Tibetan-medicine consultations for display. Setting UserId runs the
 * query at once with the stored userPhone, so userPhone has to be set first. The result, or an
 * empty list on failure, replaces Items, and each failure shows a prompt.
 */
using GalaSoft.MvvmLight;
using JalriNix.BrameDex.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalriNix.BrameDex.ViewModel
{
    /// <summary>
    /// 藏医订单查询（BrameDexOrderPage）：验证过的手机号和用户的预约咨询记录
    /// </summary>
    public class BrameDexOrderVM : ViewModelBase
    {
        /// <summary>
        /// Read by GetData but set directly, without notification; it must hold the validated phone
        /// before UserId is assigned.
        /// </summary>
        public string userPhone;

        private string userId;
        /// <summary>
        /// 设置后即取该用户的咨询记录
        /// </summary>
        public string UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                // The query runs synchronously inside the setter, before the change notification.
                GetData();
                RaisePropertyChanged(() => UserId);
            }
        }

        private ObservableCollection<DutyConsultItem> items = new ObservableCollection<DutyConsultItem>();
        public ObservableCollection<DutyConsultItem> Items
        {
            get { return items; }
            set
            {
                items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public void GetData()
        {
            List<DutyConsultItem> list = new List<DutyConsultItem>();
            // The third argument is passed as null, and list is used only when ret is 0.
            int ret = BrameDexWebService.GetInstance().CheckDutyStatus(userId, userPhone, null, ref list);
            if (ret != 0)
            {
                Items = new ObservableCollection<DutyConsultItem>();
                // -3 is the service's "no reservation" answer, and any other non-zero code gets
                // the generic failure prompt; Items is emptied either way so stale records are not
                // shown.
                if (ret == -3)
                    MainWindow.kPromptBox.SetPromptText("未预约，请先预约");
                else
                    MainWindow.kPromptBox.SetPromptText("获取数据失败");
                return;
            }
            Items = new ObservableCollection<DutyConsultItem>(list);
        }
    }
}
