/*
 * Appends timestamped lines to a log file in an UpdateLog folder under the base directory, with
 * one subfolder per day. One lazily created instance is shared. Its creation and every write lock
 * the same static object, so concurrent writes do not interleave. Failures inside a write are
 * swallowed rather than passed to the caller.
 */
using System;
using System.IO;

namespace Updater
{
    public class UpdateLog
    {
        #region 帮助
        /// <summary>
        /// 获取Log对象
        /// </summary>
        /// <returns></returns>
        public static UpdateLog GetLog()
        {
            // The outer check skips the lock once the instance exists; the inner one stops two
            // threads that both saw null from each creating one.
            if (_log == null)
            {
                lock (lockObj)
                {
                    if (_log == null)
                    {
                        _log = new UpdateLog();
                    }
                }
            }

            return _log;
        }

        private UpdateLog()
        {
            LoadFileFolder();
        }

        private void LoadFileFolder()
        {
            // Replaces the static initial folder: base directory "C:\App\" gives
            // "C:\App\UpdateLog\".
            _logFolder = GetMapPath("/UpdateLog/");
        }

        #endregion


        #region 写入Log
        /// <summary>
        /// 输出Log方法
        /// </summary>
        public void WriteLog(string title)
        {
            WriteLog(title, "");
        }

        /// <summary>
        /// 输出Log方法
        /// </summary>
        /// <param name="title">Log标题</param>
        /// <param name="E">异常对象</param>
        public void WriteLog(string title, Exception E)
        {
            WriteLog(title, E.ToString());
        }

        /// <summary>
        /// 输出Log方法
        /// </summary>
        /// <param name="title">Log标题</param>
        /// <param name="Message">Log内容</param>
        public void WriteLog(string title, string Message)
        {
            try
            {
                lock (lockObj)
                {
                    StreamReader objReader = null;

                    string _localFolder = null;
                    // Resolved on every write, so entries go to the folder for the current date.
                    SaveExceptionFolder(out _localFolder);

                    string path = _localFolder + FileName;

                    // Each entry is one line: time, title, a colon, then the message.
                    if (!File.Exists(path)) //创建日志文件
                    {

                        StreamWriter writer = File.CreateText(path);
                        writer.Write(DateTime.Now.ToString() + " " + title + ":");
                        writer.Write(Message);
                        writer.WriteLine();
                        writer.Close();
                        writer.Dispose();

                    }
                    else //日志文件存在
                    {
                        // The first line is read only to test for content; both outcomes append
                        // the same way, and the reader is disposed first so it does not hold the
                        // file during the append.
                        objReader = (new FileInfo(path)).OpenText();

                        // 首先检查文件里是否有内容
                        if (objReader.ReadLine() != null)
                        {
                            objReader.Dispose();
                            StreamWriter writer = File.AppendText(path);
                            writer.Write(DateTime.Now.ToString() + " " + title + ":");
                            writer.Write(Message);
                            writer.WriteLine();
                            writer.Close();
                            writer.Dispose();

                        }
                        else
                        {
                            objReader.Dispose();
                            StreamWriter writer = File.AppendText(path);
                            writer.Write(DateTime.Now.ToString() + " " + title + ":");
                            writer.Write(Message);
                            writer.WriteLine();
                            writer.Close();
                            writer.Dispose();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        #endregion

        #region 待写入LogFile

        /// <summary>
        /// 异常文件名
        /// </summary>
        private string FileName
        {
            // Starts with a backslash because the day folder it is appended to has no trailing
            // separator.
            get { return @"\Update_Log.txt"; }
        }

        /// <summary>
        /// 保存异常文件夹
        /// </summary>
        /// <param name="Folder">返回文件夹</param>
        /// <returns>返回文件夹</returns>
        private void SaveExceptionFolder(out string Folder)
        {
            // The short date follows the current culture's format and is used directly as a folder
            // name.
            string date = DateTime.Now.ToShortDateString();

            if (!Directory.Exists(GetSaveFolder + date))
            {
                try
                {
                    Directory.CreateDirectory(GetSaveFolder + date);
                }
                catch (Exception error)
                {
                    throw (error);
                }
            }

            Folder = GetSaveFolder + date;
        }


        private string GetSaveFolder
        {
            get { return _logFolder; }
        }

        private string GetMapPath(string strPath)
        {
            // Leading backslashes are stripped so Path.Combine treats the result as relative to
            // the base directory instead of returning it as a rooted path.
            strPath = strPath.Replace("/", "\\");
            if (strPath.StartsWith("\\"))
            {
                strPath = strPath.Substring(strPath.IndexOf('\\', 0)).TrimStart('\\');
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strPath);
        }
        #endregion

        private static object lockObj = new object();
        private static string _logFolder = @"D:\BusinessLog\";

        private static UpdateLog _log = null;
    }
}
