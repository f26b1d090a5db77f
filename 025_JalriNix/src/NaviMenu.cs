/*
 * Menu item model whose IsChecked changes notify bound views. GetKey returns Key when it is set
 * and otherwise falls back to Title, so an item without a Key is identified by its caption.
 */
using GalaSoft.MvvmLight;

namespace JalriNix
{
    public class NaviMenu : ObservableObject
    {
        public string Title { get; set; }
        public string Icon { get; set; }

        public string Key { get; set; }

        private bool isChecked = false;

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        public string GetKey()
        {
            return !string.IsNullOrEmpty(Key) ? Key : Title;
        }
    }
}
