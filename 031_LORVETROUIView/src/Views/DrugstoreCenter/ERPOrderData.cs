/*
 * Holds the state the ERP order page binds to, as one shared and replaceable instance: the fee
 * type, six usage counters that start at -1, and the order list with client-side paging. Assigning
 * AllOrderItems computes TotalPage and resets CurrentPage to 1, and setting CurrentPage rebuilds
 * OrderItems from AllOrderItems through GetPageOrder. Each setter raises a change notification so
 * the bound view updates.
 */
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Linq;

namespace LORVETRO.UI.View.Views.DrugstoreCenter
{
    public class ERPOrderData : ObservableObject
    {
        /// <summary>
        /// Created lazily under the lock. The setter skips the lock and lets callers replace the
        /// instance, after which any code still holding the old reference keeps the old object.
        /// </summary>
        public static ERPOrderData Instance
        {
            get
            {
                lock (theLock)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange<ERPOrderData>(ref instance, new ERPOrderData(), null);
                    }
                }
                return instance;
            }
            set { instance = value; }
        }
        private static ERPOrderData instance;
        private static object theLock = new object();

        int currentPage = 1;
        int totalPage = 1;
        public int CurrentPage
        {
            get { return currentPage; }
            // The value is not clamped, so callers keep it between 1 and TotalPage. The page slice
            // is rebuilt before the notification, so OrderItems is already current when bindings
            // react.
            set
            {
                currentPage = value;
                GetPageOrder();
                RaisePropertyChanged(() => CurrentPage);
            }
        }

        public int TotalPage
        {
            get { return totalPage; }
            set
            {
                totalPage = value;
                RaisePropertyChanged(() => TotalPage);
            }
        }

        //一页显示几条数据
        public int pageSize = 3;

        string clientFeeType;
        public string ClientFeeType
        {
            get { return clientFeeType; }
            set
            {
                clientFeeType = value;
                RaisePropertyChanged(() => ClientFeeType);
            }
        }

        /// <summary>
        /// -1 is the placeholder for no value, which ErpNumberConverter shows as "--";
        /// SeDefaultUsedNumber in ERPOrderControl puts it back.
        /// </summary>
        int chainTallNumber = -1;
        public int ChainTallNumber
        {
            get { return chainTallNumber; }
            set
            {
                chainTallNumber = value;
                RaisePropertyChanged(() => ChainTallNumber);
            }
        }
        int chainRemainingNumber = -1;
        public int ChainRemainingNumber
        {
            get { return chainRemainingNumber; }
            set
            {
                chainRemainingNumber = value;
                RaisePropertyChanged(() => ChainRemainingNumber);
            }
        }
        int chainUserdNumber = -1;
        public int ChainUsedNumber
        {
            get { return chainUserdNumber; }
            set
            {
                chainUserdNumber = value;
                RaisePropertyChanged(() => ChainUsedNumber);
            }
        }
        int drugstoreTallNumber = -1;
        public int DrugstoreTallNumber
        {
            get { return drugstoreTallNumber; }
            set
            {
                drugstoreTallNumber = value;
                RaisePropertyChanged(() => DrugstoreTallNumber);
            }
        }
        int drugstoreRemainingNumber = -1;
        public int DrugstoreRemainingNumber
        {
            get { return drugstoreRemainingNumber; }
            set
            {
                drugstoreRemainingNumber = value;
                RaisePropertyChanged(() => DrugstoreRemainingNumber);
            }
        }
        int drugstoreUserdNumber = -1;
        public int DrugstoreUsedNumber
        {
            get { return drugstoreUserdNumber; }
            set
            {
                drugstoreUserdNumber = value;
                RaisePropertyChanged(() => DrugstoreUsedNumber);
            }
        }
        private ObservableCollection<ERPOrderItem> orderItems;
        public ObservableCollection<ERPOrderItem> OrderItems
        {
            get
            {
                // Never returns null: the getter creates an empty collection on first read or
                // after null has been assigned.
                if (orderItems == null)
                {
                    orderItems = new ObservableCollection<ERPOrderItem>();
                }
                return orderItems;
            }
            set
            {
                orderItems = value;
                RaisePropertyChanged(() => OrderItems);
            }
        }
        private ObservableCollection<ERPOrderItem> allOrderItems;
        public ObservableCollection<ERPOrderItem> AllOrderItems
        {
            get
            {
                if (allOrderItems == null)
                {
                    allOrderItems = new ObservableCollection<ERPOrderItem>();
                }
                return allOrderItems;
            }
            // The page count rounds up: 7 items with pageSize 3 give 7/3+1 = 3 pages, 6 items give
            // 2, and an empty list still gives 1. Resetting CurrentPage to 1 then fills OrderItems
            // with the first slice. Assigning null skips all of this, and the getter later returns
            // a fresh empty list.
            set
            {
                allOrderItems = value;
                if (allOrderItems != null)
                {
                    if (allOrderItems.Count % pageSize != 0)
                    {
                        TotalPage = allOrderItems.Count / pageSize + 1;
                    }
                    else
                    {
                        TotalPage = allOrderItems.Count == 0 ? 1 : allOrderItems.Count / pageSize;
                    }
                    CurrentPage = 1;
                }
                RaisePropertyChanged(() => AllOrderItems);
            }
        }
        /// <summary>
        /// Copies one page out of AllOrderItems by skipping pageSize*(currentPage-1) items and
        /// taking pageSize. On page 3 of 7 items it skips 6 and yields 1; a page past the end
        /// yields an empty list.
        /// </summary>
        public void GetPageOrder()
        {
            ObservableCollection<ERPOrderItem> items = new ObservableCollection<ERPOrderItem>();
            foreach (var item in AllOrderItems.Skip(pageSize * (currentPage - 1)).Take(pageSize))
            {
                items.Add(item);
            }
            OrderItems = items;
        }
    }
}
