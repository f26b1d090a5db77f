/*
 * Detects user activity by comparing the cursor position with the last one seen. A mouse click or
 * key press on the main window also counts, because it nudges the stored point so that the next
 * check sees a change.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace SyreTia.Utility
{
    /// <summary>
    /// 用来判断鼠标移动的类
    /// </summary>
    public class MouseMoveHandler
    {
        public static System.Drawing.Point MousePoint;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetCursorPos(out MPoint mpt);

        private static System.Drawing.Point GetMousePoint()
        {
            MPoint mpt;
            GetCursorPos(out mpt);
            return new System.Drawing.Point(mpt.X, mpt.Y);
        }

        /// <summary>
        /// 使用鼠标点位置判断是否移动，（如果两次获得的坐标点不一样代表移动了）
        /// </summary>
        public static bool HaveMoved()
        {

            System.Drawing.Point mPoint = GetMousePoint();

            // On a change the new position is stored, so two calls with no movement between them
            // return true and then false.
            if (mPoint == MousePoint)
            {
                return false;
            }
            else
            {
                MousePoint = mPoint;
                return true;
            }
        }

        /// <summary>
        /// Runs on the first use of the class, so Application.Current.MainWindow must already exist
        /// by then. Bumping MousePoint.X makes the stored point differ from an unchanged cursor
        /// position, so the next HaveMoved returns true.
        /// </summary>
        static MouseMoveHandler()
        {
            Application.Current.MainWindow.MouseDown += (s, e) => { MousePoint.X++; };
            Application.Current.MainWindow.KeyDown += (s, e) => { MousePoint.X++; };
        }
    }
}
