/*
 * Holds the two values the payment window binds to, the reserved doctor and the order returned by
 * the booking, and raises a change notification on each assignment so the bound view refreshes.
 */
using GalaSoft.MvvmLight;
using JalriNix.BrameDex.Common;

namespace JalriNix.BrameDex.ViewModel
{
    /// <summary>
    /// 藏医预约咨询的支付界面（PayWindow）：预约的医生和下单结果（金额、流水、两个支付二维码）
    /// </summary>
    public class BrameDexReserveConsultPayVM : ViewModelBase
    {
        private TibetanDoctor tibetanDoctor;
        public TibetanDoctor TibetanDoctor
        {
            get { return tibetanDoctor; }
            set
            {
                tibetanDoctor = value;
                RaisePropertyChanged(() => TibetanDoctor);
            }
        }

        /// <summary>
        /// The order is replaced as a whole; changes made inside the object raise nothing here.
        /// </summary>
        private BrameDexOrderInfo orderInfo;
        public BrameDexOrderInfo OrderInfo
        {
            get { return orderInfo; }
            set
            {
                orderInfo = value;
                RaisePropertyChanged(() => OrderInfo);
            }
        }
    }
}
