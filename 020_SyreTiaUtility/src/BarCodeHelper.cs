/*
 * Renders a string as a barcode image for WPF. ZXing draws a GDI+ Bitmap at the given size and
 * format (Code 128 by default). The Bitmap is then copied into a BitmapSource through a GDI bitmap
 * handle, and the handle and Bitmap are freed afterwards.
 */
using System;
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Runtime.InteropServices;


namespace SyreTia.Utility
{
    /// <summary>
    /// 二维码生成
    /// </summary>
    public class BarCodeHelper
    {
        /// <summary>
        /// Needed to free the HBITMAP created by GetHbitmap. The garbage collector does not release
        /// that handle, so skipping the call leaks a GDI object on every barcode.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        public static ImageSource CreateBarCode(string content, int w, int h, BarcodeFormat barcodeFormat = BarcodeFormat.CODE_128)
        {
            try
            {
                EncodingOptions options = new EncodingOptions();

                options.Height = h;
                options.Width = w;
                var writer = new BarcodeWriter();
                writer.Options = options;
                writer.Format = barcodeFormat;
                Bitmap map = writer.Write(content);

                IntPtr ip = map.GetHbitmap();
                BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
               ip,
               IntPtr.Zero,
               Int32Rect.Empty,
               System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                // Runs only after CreateBitmapSourceFromHBitmap has produced the BitmapSource, so
                // that call has already read the pixels before the handle is deleted.
                DeleteObject(ip);
                map.Dispose();

                return bitmapSource;
            }
            catch (Exception ex)
            {
                // Any failure, such as content the chosen format cannot encode, gives null instead
                // of an image.
                return null;
            }
        }
    }
}
