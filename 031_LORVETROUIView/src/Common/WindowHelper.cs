/*
 * Extension that tells whether a WPF Window was opened with ShowDialog by reading the framework's
 * private _showingAsDialog field through reflection.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Interop;

namespace LORVETRO.UI.View.Common
{
    /// <summary>
    /// 窗体帮助扩展
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// 获取窗体是否以模式窗口方式打开
        /// <para><see cref="Window.ShowDialog "/></para>
        /// </summary>
        /// <param name="window">窗体</param>
        /// <returns>窗体是否以模式窗口方式打开</returns>
        public static bool IsModal(this Window window)
        {
            var field = typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
            // If no field has that name, this returns false instead of throwing.
            return field != null && (bool)field.GetValue(window);
        }
    }
}
