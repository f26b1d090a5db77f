/*
 * Checks whether a string is a MAC address made of six two-digit hex groups, using the built-in
 * pattern or one the caller supplies; null, empty or non-matching input, or an invalid pattern,
 * gives false.
 */
using System;
using System.Text.RegularExpressions;

namespace SyreTia.Utility
{
    public class MACHelper
    {
        //接受中划线和冒号的混合式写法
        public const string _pattern = @"^((([0-9a-fA-F]{2}-){5}[0-9a-fA-F]{2})|(([0-9a-fA-F]{2}:){5}[0-9a-fA-F]{2}))$";

        public static bool IsCorrectFormat(string mac, string pattern)
        {
            if (!string.IsNullOrEmpty(mac))
            {
                try
                {
                    // Regex.Match is not anchored on its own, so a caller's pattern without ^ and
                    // $ accepts any string that merely contains a match.
                    if (Regex.Match(mac, pattern).Success)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Each alternative of _pattern uses one separator throughout: 00-1A-2B-3C-4D-5E and
        /// 00:1A:2B:3C:4D:5E match, but 00-1A:2B-3C-4D-5E does not; letters may be upper or lower
        /// case.
        /// </summary>
        public static bool IsCorrectFormat(string mac)
        {
            if (!string.IsNullOrEmpty(mac))
            {
                try
                {
                    if (Regex.Match(mac, _pattern).Success)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }
    }
}
