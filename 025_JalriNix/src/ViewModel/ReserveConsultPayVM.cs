/*
 * Holds the data for the consultation payment view: the chosen doctor, of either kind, and the
 * order being paid.
 */
using DradaRio;
using LORVETRO.UI.View.Views.Home;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using JalriNix.BrameDex.Common;
using System;
using System.Windows;
using System.Windows.Media;

namespace JalriNix.ViewModel
{
    using FamousDoctor = DradaRio.FamousDoctor;
    public class ReserveConsultPayVM : ViewModelBase
    {
      
        public FamousDoctor FamousDoctor { get; set; }
        public TibetanDoctor TibetanDoctor { get; set; }
        private OrderInfo orderInfo;
        /// <summary>
        /// Only replacing the whole OrderInfo notifies the view. OrderInfo's own properties raise
        /// no change events, so editing them in place does not refresh bindings.
        /// </summary>
        public OrderInfo OrderInfo
        {
            get { return orderInfo; }
            set
            {
                orderInfo = value;
                RaisePropertyChanged(() => OrderInfo);
            }
        }
        public ReserveConsultPayVM()
        {
        }

        
    }

    /// <summary>
    /// CodeUrl holds an ImageSource ready for binding, not a URL string.
    /// </summary>
    public class OrderInfo
    {
        public string Phone { get; set; }
        public float Price { get; set; }
        public string TransNo { get; set; }
        public string ApptDate { get; set; }
        public ImageSource CodeUrl { get; set; }
        public Int64 ID { get; set; }
        public Int64 ScheduleID { get; set; }

    }
}
