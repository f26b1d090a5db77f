/*
 * Transcodes a string between two encodings in three forms: one that throws, a Try form that
 * reports success, and a wrapper that falls back to the input when conversion throws.
 */
using System;
using System.Text;

namespace SyreTia.Utility
{
    public class StringEncodingHelper
    {
        public static string ChangeStringEncoding(string str, Encoding sourceEncoding, Encoding targetEncoding)
        {
            // Characters the target encoding cannot represent come out as its replacement
            // character; for example, "é" converted from UTF-8 to ASCII becomes "?". A null str
            // throws here.
            byte[] bytes = sourceEncoding.GetBytes(str);
            bytes = Encoding.Convert(sourceEncoding, targetEncoding, bytes);
            return targetEncoding.GetString(bytes);
        }

        /// <summary>
        /// When conversion throws, targetStr keeps whatever value the caller passed in.
        /// </summary>
        public static bool TryChangeStringEncoding(string sourceStr, ref string targetStr, Encoding sourceEncoding, Encoding targetEncoding)
        {
            try
            {
                targetStr = ChangeStringEncoding(sourceStr, sourceEncoding, targetEncoding);
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        public static string GetSpecifiedOrOriginalEncodingString(string str, Encoding sourceEncoding, Encoding targetEncoding)
        {
            string resultValue = null;
            if (TryChangeStringEncoding(str, ref resultValue, sourceEncoding, targetEncoding))
            {
                return resultValue;
            }

            return str;
        }
    }
}
