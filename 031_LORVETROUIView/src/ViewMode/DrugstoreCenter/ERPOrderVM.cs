/*
 * Holds the ERP order list for binding. The getter creates an empty collection on demand, so
 * readers never get null. The setter replaces the list and notifies.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using DradaRio;
using DradaRio.Business;
using DradaRio.Drug;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries.RequestEntry;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using LORVETRO.Trade.ERP.Entries.RequestEntry;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace LORVETRO.UI.View.ViewMode.DrugstoreCenter
{
    public class ERPOrderVM : ViewModelBase
    {
        private ObservableCollection<ERPOrderItem> orderItems;
        public ObservableCollection<ERPOrderItem> OrderItems
        {
            get
            {
                // If null is assigned, the next read silently creates a new empty collection, with
                // no change notification.
                if (orderItems == null)
                {
                    orderItems = new ObservableCollection<ERPOrderItem>();
                }
                return orderItems;
            }
            set {
                orderItems = value;
                RaisePropertyChanged(() => OrderItems);
            }
        }


    }
}
