/*
 * Loads a customer's medicine orders one page at a time from the trade service and exposes the
 * current page as a bindable collection. Setting CurrentPage is the single trigger for a fetch:
 * its setter calls GetPageOrder, which calls GetData to send store id, page number, page size and
 * phone filter, then rebuilds Items and recomputes TotalPage from the returned total count. The
 * search, first, previous, next, refresh and load commands only change CurrentPage, so each of
 * them goes through that same fetch path. A failed or unsuccessful fetch leaves Items as they were
 * and broadcasts false under the "dtpGetOrder" message token.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Mode.DTP;
using GalaSoft.MvvmLight.Messaging;
using SyreTia.Log;
using DradaRio;
using System.IO;
using LORVETRO.Trade.DTP.Entries;
using LORVETRO.Trade.DTP.Entries.RequestEntry;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;

namespace LORVETRO.UI.View.ViewMode
{
    public class MedicineOrderVM : ViewModelBase
    {
        /// <summary>
        /// Bound list for the page on screen; it is cleared and refilled in place on every
        /// successful fetch rather than replaced.
        /// </summary>
        private ObservableCollection<MedicineOrderItem> items;
        /// <summary>
        /// 没有分页的订单
        /// </summary>
        private ObservableCollection<MedicineOrderItem> allItem;
        public ObservableCollection<MedicineOrderItem> Items
        {
            get { return items; }
            set { items = value; RaisePropertyChanged(() => Items); }
        }


        /// <summary>
        /// 当前页码
        /// </summary>
        private int pageSize = 3;
        /// <summary>
        /// Page numbers are 1-based; this value is sent directly as the request's page.
        /// </summary>
        private int currentPage = 1;
        public int CurrentPage
        {
            get { return currentPage; }
            // Assigning any value, even the current one, fetches again, so writes to this property
            // cost a service round trip.
            set { currentPage = value; RaisePropertyChanged(() => CurrentPage); GetPageOrder(); }
        }



        private int totalPage = 1;
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get { return totalPage; }
            set { totalPage = value; RaisePropertyChanged(() => TotalPage); }
        }

        private string phone = "";
        public string Phone
        {
            get { return phone; }
            set { phone = value; RaisePropertyChanged(() => Phone); }
        }

        /// <summary>
        /// 市场价是否为显示-门诊 TURE
        /// </summary>
        public bool IsMarketPriceVisible
        {
            get
            {
                // Visible only when the system parameter "IsClinic" is exactly 1; any other value
                // hides the market price.
                if (DradaRio.SysPara.SystemParasContainer.Instance["IsClinic"] == 1)
                {
                    return true;
                }
                return false;
            }
        }


        private RelayCommand<string> findCMD;
        /// <summary>
        /// 查询
        /// </summary>
        public RelayCommand<string> FindCMD
        {
            // The command's string argument is not read; the filter comes from the bound Phone
            // property.
            get { return findCMD ?? (findCMD = new RelayCommand<string>((thePhone) =>
                                                                        {
                                                                            // An empty phone runs no search, so the list stays
                                                                            // as it was.
                                                                            if (!string.IsNullOrEmpty(Phone))
                                                                            {
                                                                                // A new search always restarts at page 1, and the
                                                                                // assignment itself performs the fetch.
                                                                                CurrentPage = 1;
                                                                            }
                                                                        })); }
        }


        /// <summary>
        /// 查询物流
        /// </summary>
        private RelayCommand<MedicineOrderItem> checkLogisticsCMD;
        public RelayCommand<MedicineOrderItem> CheckLogisticsCMD
        {
            get { return checkLogisticsCMD ?? (checkLogisticsCMD = new RelayCommand<MedicineOrderItem>((order) =>
                                                                                                      {
                                                                                                      })); }
        }

        /// <summary>
        /// 上一页
        /// </summary>
        private RelayCommand prevCMD;
        public RelayCommand PrevCMD
        {
            get
            {
                return prevCMD ?? (prevCMD = new RelayCommand(() =>
                                                              {
                                                                  // Lower bound check: on page 1 this does nothing and
                                                                  // no fetch is made.
                                                                  if (CurrentPage > 1)
                                                                      CurrentPage--;
                                                              }));
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        private RelayCommand nextCMD;
        public RelayCommand NextCMD
        {
            get
            {
                return nextCMD ?? (nextCMD = new RelayCommand(() =>
                                                              {
                                                                  // Upper bound check against the last computed
                                                                  // TotalPage, so no request is sent past the last
                                                                  // page.
                                                                  if (CurrentPage < TotalPage)
                                                                      CurrentPage++;
                                                              }));
            }
        }

        /// <summary>
        /// 首页
        /// </summary>
        private RelayCommand fristCMD;
        public RelayCommand FristCMD
        {
            get
            {
                return fristCMD ?? (fristCMD = new RelayCommand(() =>
                                                                {
                                                                    // Skips the fetch when already on page 1.
                                                                    if (CurrentPage != 1)
                                                                        CurrentPage = 1;
                                                                }));
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private RelayCommand refreshCMD;
        public RelayCommand RefreshCMD
        {
            get
            {
                return refreshCMD ?? (refreshCMD = new RelayCommand(() =>
                                                                    {
                                                                        // Self-assignment re-runs the setter, which reloads
                                                                        // the same page with the current filter.
                                                                        CurrentPage = CurrentPage;
                                                                    }));
            }
        }


        private RelayCommand loadCMD;
        /// <summary>
        /// 页面载入
        /// </summary>
        public RelayCommand LoadCMD
        {
            get
            {
                return loadCMD ?? (loadCMD = new RelayCommand(() =>
                                                              {
                                                                  // Every page load starts at page 1 and fetches it
                                                                  // through the CurrentPage setter.
                                                                  CurrentPage = 1;
                                                              }));
            }
        }

        private RelayCommand unLoadCMD;
        /// <summary>
        /// 页面卸载
        /// </summary>
        public RelayCommand UnLoadCMD
        {
            get
            {
                return unLoadCMD ?? (unLoadCMD = new RelayCommand(() =>
                                                                  {
                                                                      // Backing fields are written directly so that no
                                                                      // fetch runs and no change notification is raised
                                                                      // while the page is unloading.
                                                                      currentPage = 1;
                                                                      totalPage = 1;
                                                                      allItem.Clear();
                                                                      items.Clear();
                                                                  }));
            }
        }


        /// <summary>
        /// Both collections are created here so that Clear in GetPageOrder and UnLoadCMD never
        /// meets a null list.
        /// </summary>
        public MedicineOrderVM()
        {
            allItem = new ObservableCollection<MedicineOrderItem>();
            items = new ObservableCollection<MedicineOrderItem>();
        }

        private void GetPageOrder()
        {
            // A null response from GetData means an exception was logged, and it takes the failure
            // branch below.
            getOrderRsp rsp = GetData();
            if (rsp != null && rsp.result != null && rsp.resultCode == 0)
            {
                // Ceiling division of the total order count by the page size: with 7 orders and 3
                // per page, 7 % 3 is 1, so 7 / 3 + 1 gives 3 pages; with 6 orders, 6 / 3 gives 2
                // pages.
                TotalPage = rsp.result.count % pageSize == 0 ? rsp.result.count / pageSize : rsp.result.count / pageSize + 1;

                // A count of 0 gives 0 pages; it is raised to 1 so that "page 1 of 1" stays
                // consistent with the Prev and Next bounds.
                if(totalPage == 0)
                {
                    TotalPage = 1;
                }
                
                List<OrderInfo> list = rsp.result.list;

                // Cleared only after a successful response, so on failure the previous page
                // remains visible.
                Items.Clear();
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        MedicineOrderItem mOrder = new MedicineOrderItem();
                        
                        // Orders with a null or empty drug list are still added, just without drug
                        // lines.
                        if (item?.drugs != null && item.drugs.Count>0 )
                        {
                            var drugInfo = item.drugs;
                            foreach (var drug in drugInfo)
                            {
                                ConfirmDrugItem confirmDrugItem = new ConfirmDrugItem
                                {

                                    DrugName = drug.title,
                                    FactoryName = drug.firm,
                                    Specification = drug.spec,
                                    PurchaseQuantity = drug.goodsNum,
                                };
                                
                                

                                mOrder.Drugs.Add(confirmDrugItem);
                            }
                        }
                        mOrder.OrderDate = item.createTime;
                        mOrder.PatientName = item.userName;
                        mOrder.PatientPhone = item.linkWay;


                        // The same server order id fills both the displayed number and the id.
                        mOrder.OrderNumber = item.orderId;
                        mOrder.OrderId = item.orderId;
                        mOrder.TotalMarket = item.totalMarket;
                        // The product subtotal excludes delivery: with totalsproduct 50 and
                        // dispathPrice 8 this shows 42, while TotalPrice keeps 50.
                        mOrder.Totalsproduct = (item.totalsproduct - item.dispathPrice);
                        mOrder.DispathPrice = item.dispathPrice;
                        mOrder.TotalPrice = item.totalsproduct;

                        Items.Add(mOrder);
                    }
                }
            }
            else
            {
                Messenger.Default.Send<bool>(false, "dtpGetOrder");
                return;
            }
        }

        private getOrderRsp GetData()
        {
            // A new service proxy is resolved on each fetch.
            var proxy = APP.IocFactory.TradeIocFactory.GetTradeServiceInstance(false) as Trade.Interface.ITradeInterface;

            // Spaces are stripped from the phone, so "138 0000 0000" and "13800000000" send the
            // same filter.
            getOrderReq req = new getOrderReq()
            {
                storeId = Trade.RequestCachData.Instance.storeID,
                page = CurrentPage,
                rows =pageSize,
                phone = this.Phone.Replace(" ", "")
            };

            getOrderRsp rsp = new getOrderRsp();
            try
            {
                // The response object is filled by reference; any exception is caught below.
                proxy.ExcTrade("DTPTransferService", "getOrderList", req, ref rsp);
               
                return rsp;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("DTP,查询订单失败", ex, PelveNoTypeEnum.File);
                // Returning null instead of rethrowing lets GetPageOrder report the failure
                // through the messenger.
                return null;
            }
        }

    }
}
