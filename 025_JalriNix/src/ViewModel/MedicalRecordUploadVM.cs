/*
 * Keeps six picture slots for an upload screen, each starting in the UpState.Init status, plus
 * Count and Index counters. ResetPictures refills the same collection in place and sets both
 * counters to zero, so bindings to Pictures receive Clear and Add notifications rather than a new
 * collection.
 */
using LORVETRO.UI.View.Mode;
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;

namespace JalriNix.ViewModel
{
    public class MedicalRecordUploadVM : ViewModelBase
    {

        /// <summary>
        /// Slot count used by both the constructor and ResetPictures.
        /// </summary>
        private const int PictureCount = 6;
        private int _count;

        public int Count
        {
            get { return this._count; }
            set
            {
                this._count = value;
                RaisePropertyChanged("Count");
            }
        }

        /// <summary>
        /// Unlike Count, Index raises no change notification, so a binding to it does not see
        /// ResetPictures set it to zero.
        /// </summary>
        public int Index { get; set; }

        private ObservableCollection<PictureItem> pictures;

        public ObservableCollection<PictureItem> Pictures
        {
            get
            {
                return this.pictures;
            }
            set
            {
                this.pictures = value;
                this.RaisePropertyChanged(() =>Pictures);
            }
        }

        public MedicalRecordUploadVM()
        {
            this.Pictures = new ObservableCollection<PictureItem>();
            for (int i = 0; i < PictureCount; i++)
            {
                Pictures.Add(new PictureItem
                {
                    Status = (int)UpState.Init
                });
            }
        }

        public void ResetPictures()
        {
            Pictures.Clear();
            Count = Index = 0;
            for (int i = 0; i < PictureCount; i++)
            {
                Pictures.Add(new PictureItem
                {
                    Status = (int)UpState.Init
                });
            }
        }
    }
}
