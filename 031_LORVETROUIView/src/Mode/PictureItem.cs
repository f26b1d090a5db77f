/*
 * Bindable picture entry. PicID, Why and ImageUrl are plain properties, while Status, Percent and
 * ImageSource raise PropertyChanged by string name.
 */
using System;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace LORVETRO.UI.View.Mode
{
    public class PictureItem : ObservableObject
    {
        public String PicID { get; set; }
        public String Why { get; set; }
        public String ImageUrl { get; set; }
        private int _status;
        public int Status
        {
            get { return _status; }
            // The property name is passed as a literal, so renaming one of these properties means
            // changing its string too, or the view stops updating.
            set { _status = value; RaisePropertyChanged("Status"); }
        }
        private int _percent;
        public int Percent
        {
            get { return _percent; }
            set { _percent = value; RaisePropertyChanged("Percent"); }
        }
        private ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get { return _imageSource; }
            set { _imageSource = value; RaisePropertyChanged("ImageSource"); }
        }
    }
}
