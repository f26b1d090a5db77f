/*
 * Reads a file's version string and compares dotted four-part version strings numerically.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace SyreTia.Utility
{
    public class VersionHelper
    {
        public static string GetFileVersion(string sFileName)
        {
            string sPath = AppDomain.CurrentDomain.BaseDirectory + sFileName;
            if (!File.Exists(sPath))
            {
                return "0.0.0.0";
            }

            // FileVersion is null when the file carries no version resource, and VersionCompare
            // treats null as equal to anything.
            return FileVersionInfo.GetVersionInfo(sPath).FileVersion;
        }

        /// <summary>
        /// 字符版本比较。
        /// </summary>
        public static int VersionCompare(string s1, string s2)
        {
            // Returns 0 for null input or for anything that doesn't split into exactly four parts,
            // so "1.2.3" counts as equal to any version.
            if (s1 == null || s2 == null)
            {
                return 0;
            }
            string[] x = s1.Split('.'), y = s2.Split('.');
            if (x.Length != 4 || y.Length != 4)
            {
                return 0;
            }
            if (Convert.ToInt32(x[0]) > Convert.ToInt32(y[0]))
            {
                return 1;
            }
            if (Convert.ToInt32(x[0]) < Convert.ToInt32(y[0]))
            {
                return -1;
            }
            if (Convert.ToInt32(x[1]) > Convert.ToInt32(y[1]))
            {
                return 1;
            }
            if (Convert.ToInt32(x[1]) < Convert.ToInt32(y[1]))
            {
                return -1;
            }
            if (Convert.ToInt32(x[2]) > Convert.ToInt32(y[2]))
            {
                return 1;
            }
            if (Convert.ToInt32(x[2]) < Convert.ToInt32(y[2]))
            {
                return -1;
            }
            if (Convert.ToInt32(x[3]) > Convert.ToInt32(y[3]))
            {
                return 1;
            }
            if (Convert.ToInt32(x[3]) < Convert.ToInt32(y[3]))
            {
                return -1;
            }
            return 0;
        }
    }
}
