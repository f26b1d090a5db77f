/*
 * Shared, lazily created data object for the order detail window. Order is set by each
 * ERPOrderStatus and raises a change notification, while the store name and address are read live
 * from RequestCachData.
 */
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.Views.DrugstoreCenter
{
    public class ERPOrderStatusData : ObservableObject
    {
        public static ERPOrderStatusData Instance
        {
            get
            {
                lock (theLock)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange<ERPOrderStatusData>(ref instance, new ERPOrderStatusData(), null);
                    }
                }
                return instance;
            }
            set { instance = value; }
        }
        private static ERPOrderStatusData instance;
        private static object theLock = new object();

        /// <summary>
        /// Read on each get with no change notification, so bindings see the cache value as it is
        /// when they evaluate.
        /// </summary>
        public string StoreName { get { return LORVETRO.Trade.RequestCachData.Instance.storeName; } }
        public string StoreAddr { get { return LORVETRO.Trade.RequestCachData.Instance.storeAddress; } }

        ERPOrderItem order;
        public ERPOrderItem Order
        {
            get { return order; }
            set
            {
                order = value;
                RaisePropertyChanged(() => Order);
            }
        }
    }
}
