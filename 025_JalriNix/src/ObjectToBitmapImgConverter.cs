/*
 * Builds a BitmapImage from the bound value's text, taken as a relative or absolute URI. A null
 * value throws on ToString, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace JalriNix
{
    class ObjectToBitmapImgConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //实例化BitmapImage对象 
            BitmapImage Img = new BitmapImage(new Uri(value.ToString(), UriKind.RelativeOrAbsolute));
            return Img;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
