/*
 * Renders text as a QR code with ZXing and turns the resulting GDI+ Bitmap into a WPF image source
 * through an HBITMAP. CreateIconQrcode additionally encodes at the highest error-correction level
 * and paints a supplied image over the centre of the code. Both methods free the HBITMAP with
 * gdi32 DeleteObject and dispose the Bitmap once the WPF source has been built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace JalriNix.Common
{
    public class QrcodeHelper
    {
        /// <summary>
        /// GetHbitmap allocates a GDI bitmap that the caller must release, so each conversion below
        /// ends with this call.
        /// </summary>
        [DllImport("gdi32")]
        private static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// 生成二维码
        /// </summary>
        public static ImageSource CreateQrCode(string content, int w, int h)
        {
            // Null or empty content returns null instead of an image, so callers must handle a
            // missing source.
            if (string.IsNullOrEmpty(content)) return null;
            QrCodeEncodingOptions options;
            BarcodeWriter writer = null;
            // Margin 0 leaves no quiet zone around the code. Width and Height are the requested
            // output size in pixels.
            options = new QrCodeEncodingOptions
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = w,
                Height = h,
                Margin = 0
            };
            writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.QR_CODE;
            writer.Options = options;
            //生成二位码
            Bitmap map = writer.Write(content);
            IntPtr ptr = map.GetHbitmap();
            var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            ptr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ptr);
            map.Dispose();
            return source;
        }

        //生成中间带图片的二维码
        public static BitmapSource CreateIconQrcode(string contents, System.Drawing.Image middleIcon, int width = 300, int height = 300)
        {
            var writer = new MultiFormatWriter();
            var hint = new Dictionary<EncodeHintType, object>();
            hint.Add(EncodeHintType.CHARACTER_SET, "UTF-8");
            // Level H lets a reader recover about 30% of damaged codewords, which is what allows
            // the centre icon to cover modules.
            hint.Add(EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            hint.Add(EncodeHintType.MARGIN, 0);
            var bm = writer.encode(contents, BarcodeFormat.QR_CODE, width, height, hint);
            BarcodeWriter barcodeWriter = new BarcodeWriter();
            Bitmap map = barcodeWriter.Write(bm);
            // Holds left, top, width and height of the drawn modules. The icon is capped at a
            // 3.5th of that area and at its own size. With a content width of 280, 280/3.5 gives
            // 80, so a 120-pixel icon is drawn at 80 while a 50-pixel icon stays at 50.
            int[] rect = bm.getEnclosingRectangle();                //获取二维码有效内容的边框范围
                                                                    //插入图片
            int middleIconWidth = Math.Min((int)(rect[2] / 3.5), middleIcon.Width);
            int middleIconHeight = Math.Min((int)(rect[3] / 3.5), middleIcon.Height);
            // Centred on the whole bitmap, for example (300 - 80) / 2 = 110. A null middleIcon
            // throws above, when its Width is read.
            int middleIconX = (map.Width - middleIconWidth) / 2;
            int middleIconY = (map.Height - middleIconHeight) / 2;
            // The Graphics is disposed before GetHbitmap, so the icon is fully drawn into map
            // before conversion.
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(map))
            {
                //设置高质量插值法  
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                //设置高质量,低速度呈现平滑程度  
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                graphics.DrawImage(middleIcon, middleIconX, middleIconY, middleIconWidth, middleIconHeight);

            }
            //显示二维码
            IntPtr ptr = map.GetHbitmap();
            var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
            ptr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ptr);
            map.Dispose();
            return source;

        }

    }
}
