/*
 * Holds one drug entry with quantity, stock and prices for binding through MvvmLight. Only
 * Specification and Price raise change notifications, so changes to the other properties after
 * binding do not refresh the view.
 */
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.Mode
{
    public class ConfirmDrugItem : ObservableObject
    {
        public string Id { get; set; }
        public string DrugName { get; set; }
        public string CommonName { get; set; }
        private string specification;

        public string Specification
        {
            get { return specification; }
            set { specification = value; RaisePropertyChanged(() => this.Specification); }
        }
        public string SpecificationID { get; set; }
        public string FactoryName { get; set; }
        /// <summary>
        /// A new entry starts with a quantity of 1 and IsBuy true, so it is marked for buying one
        /// unit until a caller changes either.
        /// </summary>
        public int PurchaseQuantity { get; set; } = 1;
        public int InventoryQuantity { get; set; }

        private double price;

        public double Price
        {
            get { return price; }
            set { price = value; RaisePropertyChanged(() => this.Price); }
        }

        public double Marketprice { get; set; }
        public bool IsBuy { get; set; } = true;
    }
}
