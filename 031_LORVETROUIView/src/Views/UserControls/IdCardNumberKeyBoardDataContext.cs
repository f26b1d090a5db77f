/*
 * View model that the keypad uses as DataContext. Setting FontSize always raises PropertyChanged,
 * even when the value is unchanged.
 */
using GalaSoft.MvvmLight;


namespace LORVETRO.UI.View.Views.UserControls
{
    public class IdCardNumberKeyBoardDataContext : ObservableObject
    {
        private double fontSize;
        public double FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                RaisePropertyChanged(() => FontSize);
            }
        }
    }

}
