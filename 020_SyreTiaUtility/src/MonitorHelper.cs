/*
 * Reads display metrics from the screen device context through user32 and gdi32: the resolution in
 * pixels, the physical size in millimetres and the logical pixels per inch. Each getter takes the
 * screen DC with GetDC(IntPtr.Zero), queries two GetDeviceCaps indexes and releases the DC before
 * returning. GetScreenPixel combines the millimetre size with the logical pixels per inch to get a
 * pixel count.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SyreTia.Utility
{
    public class MonitorHelper
    {
        #region 声明win32函数
        /// <summary>
        /// 获取屏幕上下文环境
        /// </summary>
        /// <param name="hdc">窗口句柄</param>
        /// <returns>设备描述表句柄</returns>
        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hdc);

        /// <summary>
        /// 释放对屏幕上下文环境的引用
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="hdc">设备描述表句柄</param>
        /// <returns>释放成功与否</returns>
        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hdc);

        /// <summary>
        /// 获取设备的指定属性
        /// </summary>
        /// <param name="hdc">设备描述表句柄</param>
        /// <param name="nIndex">需要查询的视频适配器属性</param>
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, Int32 nIndex);
        #endregion
        #region 外部接口
        /// <summary>
        /// 获取当前监视器分辨率
        /// </summary>
        public static Size GetResolution()
        {
            Size resolution = new Size();

            #region 获取屏幕上下文环境
            IntPtr hDC;
            hDC = GetDC(IntPtr.Zero);
            #endregion

            #region 获取显示大小
            // 118 and 117 are the GetDeviceCaps codes for the desktop's horizontal and vertical
            // resolution in pixels.
            resolution.Width = GetDeviceCaps(hDC, 118);
            resolution.Height = GetDeviceCaps(hDC, 117);
            #endregion
            #region 释放屏幕环境引用
            // Each GetDC must be matched by a ReleaseDC with the same window handle, here
            // IntPtr.Zero; otherwise the device context is never given back.
            ReleaseDC(IntPtr.Zero, hDC);
            #endregion

            return resolution;
        }

        /// <summary>
        /// 获取屏幕实际尺寸，单位毫米
        /// </summary>
        public static Size GetScreenSize()
        {
            Size screensize = new Size();

            #region 获取屏幕环境
            IntPtr hDC;
            hDC = GetDC(IntPtr.Zero);
            #endregion

            #region 获取屏幕尺寸
            // Codes 4 and 6 return the screen's width and height in millimetres.
            screensize.Width = GetDeviceCaps(hDC, 4);
            screensize.Height = GetDeviceCaps(hDC, 6);
            #endregion

            #region 释放屏幕环境
            ReleaseDC(IntPtr.Zero, hDC);
            #endregion

            return screensize;
        }

        /// <summary>
        /// 获取屏幕逻辑像素
        /// </summary>
        public static Size GetLogPixel()
        {
            Size logpixel = new Size();

            #region 获取屏幕环境
            IntPtr hDC;
            hDC = GetDC(IntPtr.Zero);
            #endregion

            #region 获取逻辑像素
            // Codes 88 and 90 give logical pixels per inch horizontally and vertically, for
            // example 96 at 100 % scaling.
            logpixel.Width = GetDeviceCaps(hDC, 88);
            logpixel.Height = GetDeviceCaps(hDC, 90);
            #endregion

            #region 释放环境
            ReleaseDC(IntPtr.Zero, hDC);

            #endregion
            return logpixel;
        }

        /// <summary>
        /// 根据屏幕实际尺寸和逻辑像素换算屏幕像素
        /// </summary>
        public static Size GetScreenPixel()
        {
            Size pixel = new Size();

            Size screensize = MonitorHelper.GetScreenSize();
            Size logpixel = GetLogPixel();

            // Millimetres are divided by 25.4 to get inches, multiplied by pixels per inch and
            // floored. For example, 527 mm at 96 gives 527 × 96 / 25.4 = 1991.8, which becomes
            // 1991. The product is taken in int before the division in double.
            pixel.Width = (int)Math.Floor(screensize.Width * logpixel.Width / (double)25.4);
            pixel.Height = (int)Math.Floor(screensize.Height * logpixel.Height / (double)25.4);
            return pixel;
        }
        #endregion
    }
}
