/*
 * Parses six-hex-digit colour strings such as "1A2B3C" into WPF Colors, two digits per red, green
 * and blue channel.
 */
using System.Windows.Media;

namespace SyreTia.Utility
{
    /// <summary>
    /// 通道色
    /// </summary>
    public class RGB
    {
        /// <summary>
        /// 构建色
        /// </summary>
        /// <param name="str"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public static bool GetCorlor(string str, ref Color color)
        {
            if (!string.IsNullOrEmpty(str))
            {
                char[] cs = str.ToCharArray();
                // Exactly six characters are required, so a leading '#' makes seven and returns
                // false.
                if (cs != null && cs.Length == 6)
                {
                    var r = GetColorChannel(cs[0], cs[1]);
                    var g = GetColorChannel(cs[2], cs[3]);
                    var b = GetColorChannel(cs[4], cs[5]);
                    // color is assigned only on success. When false is returned, the caller's
                    // variable is left as it was.
                    if (r >= 0 && g >= 0 && b >= 0)
                    {
                        color = Color.FromRgb((byte)r, (byte)g, (byte)b);
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 获得16进制数
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static int GetColorChannel(char c1, char c2)
        {
            // Each character is parsed on its own as hex, and any non-hex character yields -1.
            var a = int.TryParse(c1.ToString(), System.Globalization.NumberStyles.HexNumber, null, out var pa) ? pa : -1;
            if (a < 0)
            {
                return -1;
            }
            // Example: '1','A' gives 1 * 16 + 10 = 26. Two hex digits give at most 255, so the
            // result always fits in a byte.
            a = a * 16;
            var b = int.TryParse(c2.ToString(), System.Globalization.NumberStyles.HexNumber, null, out var pb) ? pb : -1;
            if (b < 0)
            {
                return -1;
            }
            return a + b;
        }
    }
}
