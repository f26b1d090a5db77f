/*
 * Deletes old logs in the pclog folder under the application base directory. ClearHistoryLogFile
 * looks only at the direct children of that folder: each file is dated from a yyyyMMdd start of
 * its name, and each subfolder from a yyyy?MM start of its name. Anything more than saveDays old
 * is removed, and names that don't parse are left alone.
 */
using System;
using System.IO;

namespace SyreTia.Log
{
    /// <summary>
    /// 日志文件管理类
    /// </summary>
    public class LogMananger
    {
        /// <summary>
        /// Age limit in days; an item is removed only when strictly more days than this have passed
        /// since the date read from its name.
        /// </summary>
        const double saveDays = 180;
        /// <summary>
        /// 清除历史数据
        /// </summary>
        public static void ClearHistoryLogFile()
        {
            //文件日志
            string logPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\pclog";
            if (Directory.Exists(logPath))
            {
                var files = Directory.GetFiles(logPath);
                if (files != null)
                {
                    foreach (var file in files)
                    {
                        CheckAndDeleteFile(file);
                    }
                }
                var dirs = Directory.GetDirectories(logPath);
                if (dirs != null)
                {
                    foreach (var dir in dirs)
                    {
                        CheckAndDeleteDir(dir);
                    }
                }
            }

        }

        private static void CheckAndDeleteDir(string dir)
        {
            var info = new DirectoryInfo(dir);
            // The day is fixed at 1, so a month folder counts from the first of its month and is
            // removed once 180 days have passed since that day.
            int year, month, day = 1;
            if (info.Name.Length < 7) return;
            if (!int.TryParse(info.Name.Substring(0, 4), out year) || year < 1) return;
            // Index 4 is skipped as the separator, matching the yyyy-MM folder names that PelveNo
            // creates.
            if (!int.TryParse(info.Name.Substring(5, 2), out month) || month < 1 || month > 12) return;
            DateTime nowTime = new DateTime(year, month, day);
            if (DateTime.Now.Subtract(nowTime).TotalDays > saveDays)
            {
                DeleteFile(dir);
            }
        }

        /// <summary>
        /// Files go first and subfolders are emptied recursively, because Directory.Delete without
        /// the recursive flag fails on a directory that still has contents.
        /// </summary>
        private static void DeleteFile(string dirPath)
        {
            var files = Directory.GetFiles(dirPath);
            if (files != null)
            {
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
            var dirs = Directory.GetDirectories(dirPath);
            if (dirs != null)
            {
                foreach (var dir in dirs)
                {
                    DeleteFile(dir);
                }
            }
            Directory.Delete(dirPath);
        }

        private static void CheckAndDeleteFile(string file)
        {
            var info = new FileInfo(file);
            int year, month, day;
            // The name must start with eight digits as yyyyMMdd; a file is kept if any of the
            // three parses fails.
            if (!int.TryParse(info.Name.Substring(0, 4), out year)) return;
            if (!int.TryParse(info.Name.Substring(4, 2), out month)) return;
            if (!int.TryParse(info.Name.Substring(6, 2), out day)) return;

            DateTime nowTime = new DateTime(year, month, day);
            if (DateTime.Now.Subtract(nowTime).TotalDays > saveDays)
            {
                File.Delete(file);
            }
        }
    }

}
