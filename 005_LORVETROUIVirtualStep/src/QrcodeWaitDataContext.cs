/*
 * Holds the countdown value bound by the scan-wait window and raises a property change on every
 * set so the view refreshes.
 */
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.VirtualStep
{
    class QrcodeWaitDataContext : ObservableObject
    {
        private int countDown;
        public int CountDown
        {
            get
            {
                return countDown;
            }
            set
            {
                countDown = value; RaisePropertyChanged(() => CountDown);
            }
        }
    }
}
