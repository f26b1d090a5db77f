/*
 * Builds QR code images with ZXing and hands them to WPF as BitmapSource objects. Each method
 * encodes the text into a System.Drawing Bitmap and may paint an icon over its centre. It then
 * converts the Bitmap through a GDI HBITMAP handle into a WPF bitmap and frees both the handle and
 * the Bitmap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows;
using ZXing;
using ZXing.QrCode;
using System.Drawing;
using ZXing.QrCode.Internal;
using ZXing.Common;
using System.Windows.Media;

namespace JalriNix.BrameDex.Common
{
    public class QrcodeHelper
    {
        /// <summary>
        ///     释放内存
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);
        /// <summary>
        ///     生成二维码
        /// </summary>
        /// <param name="content">二维码内容</param>
        /// <param name="w">二维码图片宽度</param>
        /// <param name="h">二维码图片高度</param>
        public static ImageSource CreateQrCode(string content, int w, int h)
        {
            // Null or empty content yields null instead of an image, so callers must handle a
            // missing result.
            if (string.IsNullOrEmpty(content)) return null;
            EncodingOptions options = null;
            BarcodeWriter writer = null;
            // UTF-8 lets non-ASCII text such as Chinese encode correctly, and zero margin leaves
            // no quiet zone around the modules.
            options = new QrCodeEncodingOptions
            {
                DisableECI = true, 
                CharacterSet = "UTF-8",
                Width = w, Height = h, Margin = 0
            };
            writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = options };
            var bitmap = writer.Write(content);
            // GetHbitmap creates a GDI object that the caller owns. DeleteObject must run after
            // the WPF bitmap is created, or each call leaks a GDI handle.
            var ip = bitmap.GetHbitmap();
            var bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ip);
            bitmap.Dispose();
            return bitmapSource;
        }

        /// <summary>
        /// 创建中间带图标的二维码
        /// </summary>
        public static BitmapSource CreateIconQrcode(string contents, Image middleIcon, int width = 300, int height = 300)
        {
            MultiFormatWriter writer = new MultiFormatWriter();
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            hints.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            // Level H error correction lets the code still decode when the centre icon covers part
            // of the modules.
            hints.Add(EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.H);
            hints.Add(EncodeHintType.MARGIN, 0);
            BitMatrix bitMatrix = writer.encode(contents, ZXing.BarcodeFormat.QR_CODE, width, height, hints);
            BarcodeWriter barcodeWriter = new BarcodeWriter();

            Bitmap map = barcodeWriter.Write(bitMatrix);
            // getEnclosingRectangle returns the left, top, width and height of the set modules.
            // The icon is limited to 1/3.5 of that size and is never larger than the icon itself.
            // For example, a symbol 290 wide gives 290 / 3.5 = 82.86, truncated to 82, so a
            // 64-pixel icon stays at 64.
            int[] rectangle = bitMatrix.getEnclosingRectangle();
            int middleIconWidth = Math.Min((int)(rectangle[2] / 3.5), middleIcon.Width);
            int middleIconHeight = Math.Min((int)(rectangle[3] / 3.5), middleIcon.Height);
            // Integer division centres the icon: a 300-pixel map and a 64-pixel icon give (300 -
            // 64) / 2 = 118.
            int middleIconX = (map.Width - middleIconWidth) / 2;
            int middleIconY = (map.Height - middleIconHeight) / 2;

            using (var g = System.Drawing.Graphics.FromImage(map))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.DrawImage(middleIcon, middleIconX, middleIconY, middleIconWidth, middleIconHeight);
            }

            // Same handle lifetime as in CreateQrCode: release the HBITMAP and dispose the drawn
            // Bitmap after conversion.
            IntPtr ip = map.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ip);
            map.Dispose();
            return bitmapSource;
        }
    }
}
