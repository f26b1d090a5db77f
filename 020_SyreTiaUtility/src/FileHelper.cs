/*
 * Writes a byte array to a path after creating the folder that the path points into, which it
 * extracts with a regular expression; failures come back as false or null rather than as
 * exceptions.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace SyreTia.Utility
{
    public class FileHelper
    {
        /// <summary>
        /// byte[]存储到文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="bytes">内容byte[]</param>
        public static bool SaveByteToFile(string filePath, byte[] bytes)
        {
            try
            {
                // A null folder, from a path the pattern rejects, makes CreateDirectory throw, and
                // the catch turns that into false.
                string folderPath = GetFolderPathWhichFileBelong(filePath);

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // FileMode.Create replaces any existing file; a null bytes array or an unusable
                // path throws inside the try and also ends as false.
                using (var fs = File.Open(filePath, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// 解析文件所处的路径
        /// </summary>
        public static string GetFolderPathWhichFileBelong(string filepath)
        {
            try
            {
                // The pattern needs a backslash and a dot-extension at the end, and greedy group 1
                // keeps everything before the last backslash: C:\data\img\a.png gives C:\data\img,
                // while C:\data\img\file gives null.
                string regexPattern = @"^([\w\W]*)\\([\w\W]*?)?\.(\w*?)?$";

                var isMatch = Regex.IsMatch(filepath, regexPattern);
                if (!isMatch)
                {
                    return null;
                }

                return Regex.Match(filepath, regexPattern).Groups[1].Value;
            }
            catch { }

            return null;
        }
    }
}
