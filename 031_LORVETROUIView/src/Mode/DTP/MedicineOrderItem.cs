/*
 * Holds one medicine order for binding in the view: patient contact, order number, id and status,
 * order date, four money amounts and its ConfirmDrugItem lines. Each property is a plain wrapper
 * over its private field, so values pass through unchanged with no checks or calculation.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace LORVETRO.UI.View.Mode.DTP {
    /// <summary>
    /// 药品订单
    /// </summary>
    public class MedicineOrderItem : ObservableObject {
        /// <summary>
        /// The class derives from ObservableObject, but no setter raises PropertyChanged, so a
        /// bound control only sees the values present when the binding reads them.
        /// </summary>
        public DateTime OrderDate {
            get {
                return orderDate;
            }
            set {
                orderDate = value;
            }
        }
        /// <summary>
        /// Drugs starts as an empty collection, so lines can be added straight away. Adds and
        /// removes notify through the collection itself, but replacing it through this setter does
        /// not.
        /// </summary>
        public ObservableCollection<ConfirmDrugItem> Drugs {
            get { return drugs; }
            set { drugs = value; }
        }

        public string PatientName {
            get { return patientName; }
            set { patientName = value; }
        }

        public string PatientPhone {
            get { return patientPhone; }
            set { patientPhone = value; }
        }

        public string OrderNumber {
            get { return orderNumber; }
            set { orderNumber = value; }
        }

        public string OrderStatus {
            get { return orderStatus; }
            set { orderStatus = value; }
        }

        public string OrderId {
            get { return orderId; }
            set { orderId = value; }
        }

        public double TotalMarket {
            get { return totalMarket; }
            set { totalMarket = value; }
        }

        public double Totalsproduct {
            get { return totalsproduct; }
            set { totalsproduct = value; }
        }

        public double DispathPrice {
            get { return dispathPrice; }
            set { dispathPrice = value; }
        }

        /// <summary>
        /// The total is stored as given; nothing here derives it from the drug lines or the other
        /// amounts.
        /// </summary>
        public double TotalPrice {
            get { return totalPrice; }
            set { totalPrice = value; }
        }

        private string patientName;
        private string patientPhone;
        private string orderNumber;
        private string orderStatus;
        private DateTime orderDate;
        private string orderId;
        private double totalMarket;
        private double totalsproduct;
        private double dispathPrice;
        private double totalPrice;
        private ObservableCollection<ConfirmDrugItem> drugs = new ObservableCollection<ConfirmDrugItem> ();
    }
}
