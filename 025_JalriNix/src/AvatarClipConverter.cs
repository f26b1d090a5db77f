/*
 * Produces an avatar image for a URL. Null or empty input gives the bundled default avatar.
 * Otherwise it starts loading the image decoded 80 pixels wide, and handlers attached before
 * EndInit set the result: a failed download sets the default avatar, and a completed one scales
 * the image to width 80 and crops an 80 by 80 square around its vertical centre.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace JalriNix
{
    public class AvatarClipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage bitmap;
            BitmapSource bs = null;
            if (value == null)
            {
                bs = new BitmapImage(new Uri("/Home/Image/avatar.png", UriKind.RelativeOrAbsolute));
                return bs;
            }
            string url = value.ToString();
            if (string.IsNullOrEmpty(url))
            {
                bs = new BitmapImage(new Uri("/Home/Image/avatar.png", UriKind.RelativeOrAbsolute));
                return bs;
            }

            bitmap = new BitmapImage();
            bitmap.DownloadFailed += (s, e) => { bs = new BitmapImage(new Uri("/Home/Image/avatar.png", UriKind.RelativeOrAbsolute)); };
            bitmap.DownloadCompleted += (s, e) =>
            {
                // DecodePixelWidth already makes the width 80, so the scale is normally 1; a 160
                // pixel high image is cropped from y 40 to y 120.
                double scale = 80.0 / bitmap.PixelWidth;
                System.Windows.Media.Imaging.TransformedBitmap transform = new System.Windows.Media.Imaging.TransformedBitmap(bitmap, new System.Windows.Media.ScaleTransform(scale, scale));
                System.Windows.Media.Imaging.CroppedBitmap cropBitmap = new System.Windows.Media.Imaging.CroppedBitmap(transform, new System.Windows.Int32Rect(0, transform.PixelHeight / 2 - 40, 80, 80));
                bs = cropBitmap;
            };
            bitmap.BeginInit();
            bitmap.DecodePixelWidth = 80;
            bitmap.UriSource = new Uri(url, UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            return bs;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
