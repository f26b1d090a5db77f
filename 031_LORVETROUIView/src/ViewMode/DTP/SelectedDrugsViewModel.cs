/*
 * Keeps the DTP drug selection, which lives in the DtpSelectedDrugs singleton rather than in this
 * object, so every instance of the view model reads and edits the same collection. The add, remove
 * and clear commands change that collection. add reports its outcome as an int sent through
 * Messenger under "DtpAddDrugStatus". consult turns the selected drugs whose first spec option has
 * stock into ConfirmDrugItem rows, stores every drug detail on DTPBusinessDmn, and sends the rows
 * under "DtpConsult".
 */
using SyreTia.Log;
using DradaRio.Drug;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using LORVETRO.UI.View.Mode;
using DrugItem = LORVETRO.Trade.DTP.Entries.ResponeEntry.DrugItem;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LORVETRO.UI.View.ViewMode.DTP
{
    public class SelectedDrugsViewModel : ViewModelBase
    {
        /// <summary>
        /// Backed by DtpSelectedDrugs.Instance. The setter replaces the shared collection for all
        /// users of the singleton, then raises the change notification.
        /// </summary>
        public ObservableCollection<DrugItem> SelectedDrugs
        {
            get
            {
                return DtpSelectedDrugs.Instance.SelectedDrugs;
            }
            set
            {
                DtpSelectedDrugs.Instance.SelectedDrugs = value;
                RaisePropertyChanged(() => SelectedDrugs);
            }
        }

        public RelayCommand<DrugItem> AddCommand { get; private set; }
        public RelayCommand<DrugItem> RemoveCommand { get; private set; }
        public RelayCommand ClearCommand { get; private set; }
        public RelayCommand ConsultCommand { get; private set; }

        /// <summary>
        /// add refuses a drug once Count has reached this value, so the list holds at most five
        /// drugs.
        /// </summary>
        private int limitSize = 5;

        public SelectedDrugsViewModel()
        {
            AddCommand = new RelayCommand<DrugItem>(add);
            RemoveCommand = new RelayCommand<DrugItem>(remove);
            ClearCommand = new RelayCommand(clear);
            ConsultCommand = new RelayCommand(consult);
        }

        /// <summary>
        /// Has no return value; the status goes out as a message. 0 means added, -2 means null
        /// item, -3 means the list is full, -4 means the same id is already present, -1 means an
        /// exception. The size check comes before the duplicate check, so a sixth drug gets -3 even
        /// when it is also a duplicate.
        /// </summary>
        public void add(DrugItem drugItem)
        {
            int iResult = -1;
            try
            {
                if (drugItem != null)
                {
                    if (SelectedDrugs.Count < limitSize)
                    {
                        // Duplicates are found by id, not by reference, so a different DrugItem
                        // object with an existing id is still rejected.
                        if (SelectedDrugs.FirstOrDefault(d => d.id == drugItem.id) == null)
                        {
                            SelectedDrugs.Add(drugItem);
                            iResult = 0;
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("Dtp SelectedDrugsViewModel add() 添加药品失败 药品不能重复添加");
                            iResult = -4;
                        }
                        
                    }
                    else
                    {
                        PelveNo.Instance.WriteLog("Dtp SelectedDrugsViewModel add() 添加药品失败 药品超限");
                        iResult = -3;
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog("Dtp SelectedDrugsViewModel add() 添加药品失败 drugItem == null");
                    iResult = -2;
                }
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog("Dtp SelectedDrugsViewModel add() 添加药品失败", e);
                iResult = -1;
            }

            // Sent on every path, including after a caught exception, so a listener always gets
            // exactly one status per call.
            Messenger.Default.Send<int>(iResult, "DtpAddDrugStatus");
        }

        /// <summary>
        /// A null item is ignored. Removal uses the collection's own equality for DrugItem. No
        /// status message is sent, unlike add.
        /// </summary>
        public void remove(DrugItem drugItem)
        {
            try
            {
                if (drugItem != null)
                {
                    SelectedDrugs.Remove(drugItem);
                }
            }
            catch (System.Exception e)
            {
                PelveNo.Instance.WriteLog("SelectedDrugsViewModel remove() 添加药品失败");
            }
        }

        private void clear()
        {
            try
            {
                SelectedDrugs.Clear();
            }
            catch (System.Exception e)
            {
                PelveNo.Instance.WriteLog("SelectedDrugsViewModel clear() 添加药品失败");
            }
        }

        private void consult()//执行从药品资讯中心到药品公共页面的跳转
        {
            // Two lists come out of this method: one detail per selected drug, and confirm rows
            // only for drugs that are in stock.
            List<ConfirmDrugItem> confirmDrugItem = new List<ConfirmDrugItem>();
            List<Trade.DTP.Entries.ResponeEntry.DrugDetail> drugDetailList = new List<Trade.DTP.Entries.ResponeEntry.DrugDetail>();
            foreach (var drug in SelectedDrugs)
            {
                var drugdetail = drug.drugDetail;
                // The detail is added even when it is null, so drugDetailList has the same length
                // and order as SelectedDrugs.
                drugDetailList.Add(drugdetail);
                // Only the first spec option is checked. A drug whose specOption[0].stock is 0
                // gets no confirm row, whatever its other options hold.
                if (drugdetail != null && drugdetail.spec != null && drugdetail.spec.specOption != null
                    && drugdetail.spec.specOption.Count > 0 && drugdetail.spec.specOption[0].stock > 0)
                {
                    // Each row starts with IsBuy true and a quantity of 1. Its price, spec id,
                    // title and market price all come from specOption[0].
                    ConfirmDrugItem confirmItem = new ConfirmDrugItem()
                    {
                        DrugName = drug.title,
                        FactoryName = drug.firm,
                        IsBuy = true,
                        PurchaseQuantity = 1,
                        Id = drug.id,
                        Price = drugdetail.spec.specOption[0].productprice,
                        SpecificationID = drugdetail.spec.specOption[0].id,
                        Specification = drugdetail.spec.specOption[0].title,
                        Marketprice = drugdetail.spec.specOption[0].marketprice,

                    };
                    confirmDrugItem.Add(confirmItem);
                }
            }

            // Stored before the message is sent, so a handler of "DtpConsult" already finds the
            // new details on DTPBusinessDmn.
            DradaRio.Business.DTPBusinessDmn.Instance.DrugDetails = drugDetailList;

            Messenger.Default.Send<List<ConfirmDrugItem>>(confirmDrugItem, "DtpConsult");
        }
    }
}
