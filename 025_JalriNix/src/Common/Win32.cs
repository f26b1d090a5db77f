/*
 * Declares two user32 functions and the POINT struct they take. POINT holds two ints, X then Y, in
 * that order, matching the native point layout that ClientToScreen reads and writes through its
 * ref argument.
 */
using System;
using System.Runtime.InteropServices;

namespace JalriNix.Common
{
    /// <summary>
    /// Win32 API 声明
    /// </summary>
    internal static class Win32
    {
        #region 结构
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }

            /// <summary>
            /// Convert.ToInt32 rounds to the nearest integer and sends halves to the even
            /// neighbour, so 2.5 becomes 2 and 3.5 becomes 4. Values outside the int range throw
            /// OverflowException.
            /// </summary>
            public POINT(System.Windows.Point pt)
            {
                this.X = Convert.ToInt32(pt.X);
                this.Y = Convert.ToInt32(pt.Y);
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// 转换指定点为屏幕坐标
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        /// <summary>
        ///  更改指定窗口位置、大小
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern bool MoveWindow(IntPtr hWnd,
            int X, int Y, int nWidth, int nHeight, bool bRepaint);
        #endregion
    }
}
