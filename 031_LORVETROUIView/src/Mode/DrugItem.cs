/*
 * Bindable drug result whose public properties have lowercase names. Only inventory and hasDrug
 * raise change notifications, each through a private field of the same name in different case.
 * drugDetail carries the DrugDetail entity alongside the display fields.
 */
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.Mode
{
    public class DrugItem : ObservableObject
    {
        public string id { get; set; }
        public string title { get; set; }
        public string thumb { get; set; }
        public string firm { get; set; }
        public double productprice { get; set; }
        //库存
        private int Inventory = 0;
        public int inventory
        {
            get { return Inventory; }
            set
            {
                Inventory = value;
                RaisePropertyChanged(() => this.inventory);
            }
        }
        //是否有药
        private bool HasDrug = false;
        public bool hasDrug
        {
            get { return HasDrug; }
            set
            {
                HasDrug = value;
                RaisePropertyChanged(() => this.hasDrug);
            }
        }
        //规格
        private string Specification = "";
        /// <summary>
        /// specification is an auto-property that starts as an empty string and raises no
        /// notification when it changes.
        /// </summary>
        public string specification { get; set; } = "";
        //上传给消息的DrugDetail
        public DrugDetail drugDetail { get; set; }
    }
}
