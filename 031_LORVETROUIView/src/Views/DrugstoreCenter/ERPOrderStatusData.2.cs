using SyreTia.Log;
using LORVETRO.UI.View.Enums;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.ViewMode.DrugstoreCenter;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Threading;

namespace LORVETRO.UI.View.Views.DrugstoreCenter
{
    public class ERPOrderStatusData : ObservableObject
    {
        private static object theLock = new object();
        private static ERPOrderStatusData instance;
        public static ERPOrderStatusData Instance
        {
            get
            {
                lock (theLock)
                {
                    if (instance == null)
                    {
                        Interlocked.CompareExchange(ref instance, new ERPOrderStatusData(), null);
                    }
                }
                return instance;
            }
            set { instance = value; }
        }
        public string StoreName { get { return LORVETRO.Trade.RequestCachData.Instance.storeName; } }
        public string StoreAddr { get { return LORVETRO.Trade.RequestCachData.Instance.storeAddress; } }

        private ERPOrderItem order;
        public ERPOrderItem Order
        {
            get { return order; }
            set { order = value; }
        }
    }
}
