/*
 * Bindable pair of Name and ItemName strings whose setters raise PropertyChanged. The class is
 * internal to this assembly.
 */
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.Mode
{
    class DrugType : ObservableObject
    {
        private string name;

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                RaisePropertyChanged(() => this.Name);
            }
        }
        /// <summary>
        /// itemName is public, so assigning it directly skips the setter and sends no notification;
        /// set ItemName to update bindings.
        /// </summary>
        public string itemName;

        public string ItemName
        {
            get
            {
                return itemName;
            }

            set
            {
                itemName = value;
                RaisePropertyChanged(() => this.ItemName);
            }
        }
    }

}
