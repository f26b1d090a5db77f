/*
 * Returns the application base directory, with or without a trailing separator as requested.
 */
using System;

namespace SyreTia.Utility
{
    public static class AppDirectory
    {
        /// <summary>
        /// 获取当前运行目录
        /// </summary>
        /// <param name="isContainLastBackslash">true：绝对路径带'\'，false：绝对路径不带'\'</param>
        /// <returns></returns>
        public static string GetBaseDir(bool isContainLastBackslash = true)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Examples: "C:\app" with true becomes "C:\app\", and "C:\app\" with false becomes
            // "C:\app". TrimEnd removes every trailing '/' or '\'.
            if (!baseDir.EndsWith("/") && !baseDir.EndsWith("\\"))
            {
                if (isContainLastBackslash)
                {
                    baseDir += "\\";
                }
            }
            if (!isContainLastBackslash)
            {
                baseDir = baseDir.TrimEnd('/', '\\');
            }
            return baseDir;
        }
    }
}
