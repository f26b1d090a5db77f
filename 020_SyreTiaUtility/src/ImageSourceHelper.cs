/*
 * Builds WPF ImageSource objects from a path or URI string, or from bytes downloaded from a URL;
 * any failure gives null instead of an exception.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SyreTia.Utility
{
    public class ImageSourceHelper
    {
        /// <summary>
        /// 字符串转换为图片
        /// </summary>
        public static ImageSource ConvertStringToImage(string str)
        {
            ImageSource imgSource;

            try
            {
                // RelativeOrAbsolute lets both absolute URIs and relative paths through; a
                // malformed string throws in the Uri constructor and ends as null.
                imgSource = new BitmapImage(new Uri(str, UriKind.RelativeOrAbsolute));
            }
            catch (Exception ex)
            {
                imgSource = null;
            }

            return imgSource;
        }

        /// <summary>
        /// 下载网络图片
        /// </summary>
        public static ImageSource DownLoadImage(string url)
        {
            try
            {
                using (WebClient wc = new WebClient())
                using (MemoryStream ms = new MemoryStream(wc.DownloadData(url)))
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = ms;
                    // OnLoad makes EndInit decode the whole stream at once, so the image stays
                    // usable after the using blocks dispose the MemoryStream; the option must be
                    // set before EndInit.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.EndInit();
                    return image;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
