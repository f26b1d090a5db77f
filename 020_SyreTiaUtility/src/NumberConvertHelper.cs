/*
 * Small number conversions: integers 1 to 10 become circled-digit characters, and strings become
 * double or long, with a caller-supplied fallback when the text is empty, blank or not a number.
 */
using System;

namespace SyreTia.Utility
{
    public class NumberConvertHelper
    {
        /// <param name="number">number is 1-10 left right </param>
        public static string IntToString(int number)
        {
            string str = "";

            // Outside 1–10, including 0 and negative numbers, the result is an empty string; the
            // default case cannot be reached inside this range check.
            if (number > 0 && number <= 10)
            {
                switch (number)
                {
                    case 1:
                        str = "①";
                        break;
                    case 2:
                        str = "②";
                        break;
                    case 3:
                        str = "③";
                        break;
                    case 4:
                        str = "④";
                        break;
                    case 5:
                        str = "⑤";
                        break;
                    case 6:
                        str = "⑥";
                        break;
                    case 7:
                        str = "⑦";
                        break;
                    case 8:
                        str = "⑧";
                        break;
                    case 9:
                        str = "⑨";
                        break;
                    case 10:
                        str = "⑩";
                        break;
                    default:
                        break;
                }
            }

            return str;
        }

        /// <summary>
        /// string转double，如果string不是数字或者连接或null，返回default
        /// </summary>
        public static double StringToDouble(string numberStr, double defaultValue)
        {
            // The ?. operator passes null through as null, so null, empty and whitespace-only
            // strings all return defaultValue before any parsing.
            if (string.IsNullOrEmpty(numberStr?.Trim()))
            {
                return defaultValue;
            }

            double result = 0;
            // TryParse uses the current culture and allows surrounding spaces, a sign, an exponent
            // and group separators. " 12.5 " gives 12.5 where '.' is the decimal separator, and
            // "abc" gives defaultValue.
            if (double.TryParse(numberStr, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// string转long，如果string不是数字或者连接或null，返回default
        /// </summary>
        public static long StringToLong(string numberStr, long defaultValue)
        {
            if (string.IsNullOrEmpty(numberStr?.Trim()))
            {
                return defaultValue;
            }

            long result = 0;
            // Only integer syntax is accepted: spaces and a sign are allowed, but "12.5" or a
            // value beyond long's range fails and returns defaultValue.
            if (long.TryParse(numberStr, out result))
            {
                return result;
            }
            return defaultValue;
        }
    }
}
