/*
 * One step of a logistics timeline for binding: a date, a status text, and IsFirst and IsEnd flags
 * that mark the first and last entries. Every property raises PropertyChanged through MvvmLight's
 * expression overload, so changes after binding update the view.
 */
using System;
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.Mode.DTP
{
    public class LogisticsItem : ObservableObject
    {
        private DateTime date;

        public DateTime Date
        {
            get { return date; }
            set { date = value; RaisePropertyChanged(() => this.Date); }
        }


        private bool isFirst;

        public bool IsFirst
        {
            get { return isFirst; }
            set { isFirst = value; RaisePropertyChanged(() => this.IsFirst); }
        }
        private bool isEnd;

        public bool IsEnd
        {
            get { return isEnd; }
            set { isEnd = value; RaisePropertyChanged(() => this.IsEnd); }
        }
        private string logisticsStatus;

        public string LogisticsStatus
        {
            get { return logisticsStatus; }
            set { logisticsStatus = value; RaisePropertyChanged(() => this.LogisticsStatus); }
        }
    }
}
