/*
 * Holds the prescription screen's state for one consultation: the matching doctor, the
 * prescription details fetched from BrameDexWebService, and a running BrameDexDrugOrder. Assigning
 * Item triggers GetData, which looks up the doctor and the prescription and, on success, stamps
 * the courier price and consult id onto the order. The checked and unchecked commands keep the
 * order's comma-separated drug names, '#'-separated sale types, count and price in step with the
 * user's selection. Both commands broadcast the new total under the "CheckMoney" token, and
 * LoadCommand resets the accumulated selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Command;
using JalriNix.BrameDex.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace JalriNix.BrameDex.ViewModel
{
    public class PrescriptionOrderVM : ViewModelBase
    {
        private DutyConsultItem item;
        public DutyConsultItem Item
        {
            get { return item; }
            set
            {
                // The field is stored before GetData runs because GetData reads item. The property
                // change is raised only after the fetch completes.
                item = value;
                GetData();
                RaisePropertyChanged(() => Item);
            }
        }
        /// <summary>
        /// Accumulates the current selection: drugName and payDrugType are delimited lists, while
        /// drugCount and drugPrice are running sums.
        /// </summary>
        public BrameDexDrugOrder order;
        private TibetanDoctor tibetanDoctor;

        public TibetanDoctor TibetanDoctor
        {
            get { return tibetanDoctor; }
            set 
            {
                tibetanDoctor = value;
                RaisePropertyChanged(()=>TibetanDoctor);
            }
        }

        private PrescriptionInfo prescriptionInfo;

        public PrescriptionInfo PrescriptionInfo
        {
            get { return prescriptionInfo; }
            set
            {
                prescriptionInfo = value;
                RaisePropertyChanged(() => PrescriptionInfo);
            }
        }
        private bool data = false;
        			
        private double totalMoney;

        public double TotalMoney
        {
            get { return totalMoney; }
            set
            {
                totalMoney = value;
                RaisePropertyChanged(() => TotalMoney);
            }
        }
        

        private RelayCommand loadCommand;

        /// <summary>
        /// Gets the LoadCommand.
        /// </summary>
        public RelayCommand LoadCommand
        {
            get
            {
                return loadCommand
                    ?? (loadCommand = new RelayCommand(load));
            }
        }

        /// <summary>
        /// Resets only the selection fields and the total. The uuid, courierPrice and ConsultId
        /// from an earlier GetData are kept.
        /// </summary>
        private void load()
        {
            if (order == null)
                order = new BrameDexDrugOrder();
            order.drugName = "";
            order.drugPrice = 0;
            order.drugCount = 0;
            order.payDrugType = "";
            order.unPayDrugType = "";
            TotalMoney = 0;
        }
        private RelayCommand<Prescription> checkedCommand;

        /// <summary>
        /// Gets the CheckedCommand.
        /// </summary>
        public RelayCommand<Prescription> CheckedCommand
        {
            get
            {
                return checkedCommand
                    ?? (checkedCommand = new RelayCommand<Prescription>(
                    (s) =>{
                        // Each drug name gets a leading comma, and on an empty order that leading
                        // comma is then stripped. Checking A,B gives "A,B", and checking C
                        // afterwards gives "A,B,C".
                        StringBuilder builder = new StringBuilder();
                        foreach (BrameDexDrug item in s.DrugList)
				        {
					        builder.Append(","+item.DrugName);
				        }
                        order.drugName += builder.ToString();
                        if (order.drugName.IndexOf(',') == 0)
                            order.drugName = order.drugName.Remove(0, 1);
                        double price = 0;
                        int count = 0;
                        // Price is the plain sum of each drug's UnitPrice, and count is the number
                        // of drugs in the prescription.
                        foreach (BrameDexDrug item in s.DrugList)
				        {
					        price += item.UnitPrice;
                            count++;
				        }
                        order.drugCount += count;
                        order.drugPrice += price;
                        // uuid is overwritten with the first drug's prescription id from the most
                        // recently checked prescription.
                        if (s.DrugList.Count > 0)
                            order.uuid = s.DrugList[0].precriptionId;
                        TotalMoney = order.drugPrice;
                        // Sale types follow the same pattern with '#', so checking types 1 then 2
                        // gives "1#2".
                        order.payDrugType += "#"+s.vSaleType;
                        if (order.payDrugType.IndexOf('#') == 0)
                            order.payDrugType = order.payDrugType.Remove(0, 1);
                        // Sent after TotalMoney is set, so the field already holds the new total.
                        Messenger.Default.Send(totalMoney, "CheckMoney");
                    }));
            }
        }

        private RelayCommand<Prescription> unCheckedCommand;

        /// <summary>
        /// Gets the UnCheckedCommand.
        /// </summary>
        public RelayCommand<Prescription> UnCheckedCommand
        {
            get
            {
                return unCheckedCommand
                    ?? (unCheckedCommand = new RelayCommand<Prescription>(
                    (s) =>{
                        StringBuilder builder = new StringBuilder();
                        foreach (BrameDexDrug item in s.DrugList)
                        {
                            builder.Append("," + item.DrugName);
                        }
                        string temp = builder.ToString();
                        // Appending a comma to both strings makes a match end on a name boundary.
                        // The last occurrence of the prescription's ",A,B" block is removed, so
                        // "X,A,B" becomes "X".
                        int index = (order.drugName + ",").LastIndexOf(temp + ",");
                        if (index == -1)
                        {
                            // Without its leading comma the block is searched for only at the very
                            // start and removed there, so "A,B" becomes "". A match anywhere else
                            // leaves drugName unchanged.
                            index = (order.drugName + ",").IndexOf(temp.Remove(0, 1) + ",");
                            if (index == 0)
                                order.drugName = order.drugName.Remove(index, temp.Length - 1);
                        }
                        else
                            order.drugName = order.drugName.Remove(index, temp.Length);

                        double price = 0;
                        int count = 0;
                        foreach (BrameDexDrug item in s.DrugList)
                        {
                            price += item.UnitPrice;
                            count++;
                        }
                        // Count and price are reduced by the same per-drug sums that
                        // CheckedCommand added.
                        order.drugCount -= count;
                        order.drugPrice -= price;
                        TotalMoney = order.drugPrice;
                        string t = "#"+s.vSaleType.ToString();

                        // The first entry in payDrugType has no '#', so the bare type is tried
                        // when "#type" is absent. Removing 1 from "1#2" leaves "#2", and the
                        // leading '#' is then stripped to give "2".
                        int i = order.payDrugType.LastIndexOf(t);
                        if (i < 0)
                        {
                            t = s.vSaleType.ToString();
                            i = order.payDrugType.LastIndexOf(t);
                        }
                        if (i >= 0)
                           order.payDrugType = order.payDrugType.Remove(i, t.Length);
                        if (order.payDrugType.IndexOf('#') == 0)
                            order.payDrugType = order.payDrugType.Remove(0, 1);
                        Messenger.Default.Send(totalMoney, "CheckMoney");
                    }));
            }
            set
            {
                unCheckedCommand = value;
            }
        }

        private RelayCommand refreshCommand;

        /// <summary>
        /// Gets the RefreshCommand.
        /// </summary>
        public RelayCommand RefreshCommand
        {
            get
            {
                return refreshCommand
                    ?? (refreshCommand = new RelayCommand(GetData));
            }
        }

        public PrescriptionOrderVM()
        {
            // order has no initializer, so it is always created here.
            if (order == null)
                order = new BrameDexDrugOrder();
            order.unPayDrugType = "";
            order.payDrugType = "";
            order.drugPrice = 0;
            order.drugCount = 0;
        }

        public void GetData() 
        {
            // Item must be set before this runs. A failed doctor lookup leaves TibetanDoctor
            // unchanged, and if several doctors share the StaffId the last one wins.
            List<TibetanDoctor> list = new List<TibetanDoctor>();
            int rt = BrameDexWebService.GetInstance().GetTibetanDoctors(ref list);
            if (rt == 0 && list != null)
            {
                foreach (TibetanDoctor item in list)
                {
                    if (item.StaffId == Item.StaffId)
                    {
                        TibetanDoctor = item;
                    }
                }
            }
            GetPrescriptionInfo poReq = new GetPrescriptionInfo();
            poReq.consultId = item.ConsultId.ToString();
            PrescriptionInfo pInfo = new PrescriptionInfo();
            int rtValue = BrameDexWebService.GetInstance().GetPrescriptionInfo(poReq, ref pInfo);
            // Success needs a zero return code, a non-null result and a result field of "success".
            if (rtValue == 0 && pInfo != null && pInfo.result == "success")
                PrescriptionInfo = pInfo;
            else
            {
                PrescriptionInfo = null;
                data = false;
                // Failure clears PrescriptionInfo and returns before the order is touched. It is
                // logged and prompted only when the consult's VOrderStatus is "1".
                if (item.VOrderStatus == "1")
                {
                    App.OSSLog.Error("得到处方信息失败 PrescriptionOrderVM.GetData");
                    App.OSSLog.Error("info=" + pInfo?.info);
                    MainWindow.kPromptBox.SetPromptText("获取数据失败");
                }
                return;
            }
            // Only a successful fetch copies the delivery amount and the consult id into the
            // order.
            order.courierPrice = pInfo.deliverAmount;
            order.ConsultId = item.ConsultId.ToString();
            data = true;
        }
    }
}
