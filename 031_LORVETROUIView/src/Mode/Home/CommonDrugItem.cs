/*
 * Bindable drug entry for a commonly used drugs list, holding identity, description, price,
 * quantity and selection state. Every property raises PropertyChanged on set; the raw Drug field
 * does not. Several strings start empty rather than null, and Number and Otc start at 1. Clone
 * gives a shallow copy that shares reference members with the source.
 */
using System;
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.Mode.Home
{
    /// <summary>
    /// 常用药药品
    /// </summary>
    public class CommonDrugItem : ObservableObject
    {
        private long drugId;

        public long DrugId
        {
            get { return drugId; }
            set { drugId = value; this.RaisePropertyChanged(() => this.DrugId); }
        }


        private string uniqueIdentification;

        public string UniqueIdentification
        {
            get { return uniqueIdentification; }
            set { uniqueIdentification = value; this.RaisePropertyChanged(() => this.UniqueIdentification); }
        }

        private int drugType;

        public int DrugType
        {
            get { return drugType; }
            set
            {
                drugType = value;

                this.RaisePropertyChanged(() => this.DrugType);
            }
        }



        /// <summary>
        /// DrugName, Specification, CompanyName, ApprNumber and ProductionBatchNumber start as
        /// empty strings, while Dosage, Unit, DrugPic and CompositionList start as null.
        /// </summary>
        private string drugName="";

        public string DrugName
        {
            get { return drugName; }
            set { drugName = value;  this.RaisePropertyChanged(() => this.DrugName); }
        }
        private string specification="";

        public string Specification
        {
            get { return specification; }
            set { specification = value; this.RaisePropertyChanged(() => this.Specification); }
        }
        private string companyName="";

        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; this.RaisePropertyChanged(() => this.CompanyName); }
        }

        private double price;

        public double Price
        {
            get { return price; }
            set { price = value; this.RaisePropertyChanged(() => this.Price); }
        }




        /// <summary>
        /// Number starts at 1, so a new entry stands for one unit until it is changed.
        /// </summary>
        private int number = 1;

        public int Number
        {
            get { return number; }
            set { number = value; this.RaisePropertyChanged(() => this.Number); }
        }
        private string dosage;

        public string Dosage
        {
            get { return dosage; }
            set { dosage = value; this.RaisePropertyChanged(() => this.Dosage); }
        }
        private string unit;

        public string Unit
        {
            get { return unit; }
            set { unit = value; this.RaisePropertyChanged(() => this.Unit); }
        }

        /// <summary>
        /// Otc defaults to 1, not the int default of 0, so any check on it sees 1 for entries whose
        /// source never set it.
        /// </summary>
        private int otc = 1;

        public int Otc
        {
            get { return otc; }
            set { otc = value; this.RaisePropertyChanged(() => this.Otc); }
        }

        private string apprNumber="";

        public string ApprNumber
        {
            get { return apprNumber; }
            set { apprNumber = value; this.RaisePropertyChanged(() => this.ApprNumber); }
        }

        private string productionBatchNumber="";

        public string ProductionBatchNumber
        {
            get { return productionBatchNumber; }
            set {
                // Non-empty values are trimmed before they are stored: " AB12 " becomes "AB12" and
                // "   " becomes "". Null and "" are stored as given.
                if (!string.IsNullOrEmpty(value))
                {
                    value = value.Trim();
                }
                productionBatchNumber = value; this.RaisePropertyChanged(() => this.ProductionBatchNumber); }
        }
        private string drugPic;

        public string DrugPic
        {
            get { return drugPic; }
            set { drugPic = value; this.RaisePropertyChanged(() => this.DrugPic); }
        }
        private string compositionList;

        public string CompositionList
        {
            get { return compositionList; }
            set { compositionList = value; this.RaisePropertyChanged(() => this.CompositionList); }
        }

        /// <summary>
        /// Drug is a public field that holds the underlying source object. It is untyped and has no
        /// change notification.
        /// </summary>
        public object Drug;

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; this.RaisePropertyChanged(() => this.IsSelected); }
        }

        /// <summary>
        /// MemberwiseClone copies every field of this instance. Strings and numbers are independent
        /// afterwards, but Drug still refers to the same object. The result is typed object, so
        /// callers must cast it back to CommonDrugItem.
        /// </summary>
        public object Clone()
        {
            return base.MemberwiseClone() as CommonDrugItem;
        }
    }
}
