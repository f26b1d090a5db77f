/*
 * Holds one shared AnswerInput control and an open/closed flag for its dialog, reached through the
 * lazily created Instance; callers mark the dialog open or closed and read the flag back.
 */
using AnswerCtl;
using SyreTia.Log;
using GalaSoft.MvvmLight.Messaging;

namespace LORVETRO.UI.View
{
    public class AnswerInputProxy 
    {

        private static AnswerInputProxy instance;
        private static object SyncRoot = new object();

        public static AnswerInputProxy Instance
        {
            get
            {
                // The first caller to find the field null creates the shared proxy while holding
                // the lock, so every later read returns that same object.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new AnswerInputProxy(), null);
                    }
                }
                return instance;
            }
        }

        private AnswerInput input = new AnswerInput();
        /// <summary>
        /// Starts true, so before any ShowDialogOpen call the dialog counts as closed.
        /// </summary>
        private bool isDialogClose=true;
        public bool IsDialogClose
        {
            get { return isDialogClose; }
        }

        public void ShowDialogOpen() {
            isDialogClose = false;
        }
        public void ShowDialogClose()
        {
            isDialogClose = true;
        }
        public AnswerInput InputFrom
        {
            get { return input; }
            set
            {
                input=value;
            }
        }
        public AnswerInputProxy() {
           
        }
    }
}
