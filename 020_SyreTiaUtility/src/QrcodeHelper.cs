/*
 * Renders text as a QR code with ZXing.Net and hands it to WPF as an image source. Both methods
 * draw a System.Drawing bitmap, turn it into a GDI bitmap handle, copy that into a WPF
 * BitmapSource, and then free the handle through DeleteObject. CreateIconQrcode also uses the
 * highest error correction level and paints an icon over the middle of the code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Interop;


namespace SyreTia.Utility
{
    public class QrcodeHelper
    {
         /// <summary>
         /// Frees the GDI handle made by Bitmap.GetHbitmap; without this call, each generated code
         /// would keep one GDI object alive.
         /// </summary>
         [DllImport("gdi32")]
         private static extern int DeleteObject(IntPtr o);
        

        public static System.Windows.Media.ImageSource CreateQrCode(string content, int w, int h)
        {
            // Null or empty content returns null instead of an image.
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }
            // Margin 0 drops the quiet zone, so the code fills the whole w by h area. DisableECI
            // leaves out the ECI marker, while the data is still encoded as UTF-8.
            ZXing.Common.EncodingOptions opts = new ZXing.QrCode.QrCodeEncodingOptions
            {
                DisableECI = true,
                 CharacterSet = "UTF-8",
                Width = w,
                Height = h,
                Margin = 0
            };

            ZXing.BarcodeWriter encoder = new ZXing.BarcodeWriter();
            encoder.Format = ZXing.BarcodeFormat.QR_CODE;

            encoder.Options = opts;
            Bitmap map = encoder.Write(content);
            //用于在位图中创建句柄的函数
            IntPtr ptr = map.GetHbitmap();
            // The BitmapSource holds its own copy of the pixels, which is why the handle can be
            // deleted right afterwards.
            var ret = Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ptr);
            map.Dispose();
            return ret;

        }
        /// 创建带logo的二维码
        public static BitmapSource CreateIconQrcode(string contents, System.Drawing.Image middleIcon, int width = 300, int height = 300)
        {

            var enCode = new ZXing.MultiFormatWriter();
            var hint = new System.Collections.Generic.Dictionary<ZXing.EncodeHintType, object>();
            //设置编码
            hint.Add(ZXing.EncodeHintType.CHARACTER_SET, "UTF-8");
            //设置编码等级
            hint.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
            // Level H keeps the code readable while part of its modules is hidden, and that is
            // what lets the icon cover the centre.
            hint.Add(ZXing.EncodeHintType.MARGIN, 0);
            //生成二维码 类似此形式 ■□■□  也类似此形式 ████  ░░░  ▓▓▓
            ZXing.Common.BitMatrix bm = enCode.encode(contents, ZXing.BarcodeFormat.QR_CODE, width, height, hint);


            //上诉二位数组就是二维码数据   
            ZXing.BarcodeWriter writer = new ZXing.BarcodeWriter();
            Bitmap map = writer.Write(bm);
            //获取图片边界
            int[] rectangle = bm.getEnclosingRectangle();
            //设置中间图片大小
            int middleIconWidth = System.Math.Min((int)(rectangle[2] / 3.5), middleIcon.Width);
            // The icon is at most the code's span divided by 3.5, and never larger than its own
            // size. For a 290-pixel span, 290 / 3.5 = 82.86 truncates to 82, so a 100-pixel-wide
            // icon is drawn 82 pixels wide. The height is bounded the same way.
            int middleIconHeight = System.Math.Min((int)(rectangle[3] / 3.5), middleIcon.Height);
            //设置中间图片位置
            int middleIconX = (map.Width - middleIconWidth) / 2;
            // Centres the icon on the whole bitmap; for example, (300 - 82) / 2 = 109.
            int middleIconY = (map.Height - middleIconHeight) / 2;

            // 绘制中间图片
            using (Graphics g = System.Drawing.Graphics.FromImage(map))
            {
                // High-quality interpolation keeps a scaled-down icon smooth.
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.DrawImage(middleIcon, middleIconX, middleIconY, middleIconWidth, middleIconHeight);
            }

            //用于在位图中创建句柄的函数
            IntPtr ptr = map.GetHbitmap();
            var imageSource = Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ptr);
            map.Dispose();
            return imageSource;
        }
    }
}
