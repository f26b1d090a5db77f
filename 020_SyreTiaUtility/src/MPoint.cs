using System.Runtime.InteropServices;

namespace SyreTia.Utility
{
    /// <summary>
    /// 鼠标坐标（GetCursorPos 的 POINT 结构）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MPoint
    {
        public int X;
        public int Y;
    }
}
