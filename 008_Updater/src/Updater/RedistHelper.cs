/*
 * Checks whether the local .NET Framework and VC++ runtime need updating, and runs bundled
 * installers when they do. Each check looks for installer files in a folder under the application
 * base directory and takes the most recently written file there. It treats that file's name
 * without extension as the installer's version and compares it with the version read from the
 * registry. An installer runs silently without reboot, and its exit code is returned. Restart
 * separately issues an immediate system reboot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;

namespace Updater
{
    public class RedistHelper
    {
        /// <summary>
        /// 比较两个类似 1.0.0.0版本号大小
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static int VersionCompare(string s1, string s2)
        {
            // Returns 0 (equal) for any null input, the same as for equal versions.
            if (s1 == null || s2 == null)
            {
                return 0;
            }

            string[] s1Splits = s1.Split('.');
            string[] s2Splits = s2.Split('.');

            // s1 needs at least three dot-separated parts and s2 exactly three; otherwise the
            // versions count as equal. Only the first three parts are compared, each as an
            // integer, so any extra parts of s1 are ignored.
            if (s1Splits.Length < 3 || s2Splits.Length != 3)
            {
                return 0;
            }

            // Parts are compared in order and the first difference decides, e.g. "4.7.2" against
            // "4.8.0" ties at 4, then 7 < 8 gives -1. A non-numeric part makes Convert throw.
            if (Convert.ToInt32(s1Splits[0]) > Convert.ToInt32(s2Splits[0]))
            {
                return 1;
            }
            else if (Convert.ToInt32(s1Splits[0]) < Convert.ToInt32(s2Splits[0]))
            {
                return -1;
            }
            if (Convert.ToInt32(s1Splits[1]) > Convert.ToInt32(s2Splits[1]))
            {
                return 1;
            }
            else if (Convert.ToInt32(s1Splits[1]) < Convert.ToInt32(s2Splits[1]))
            {
                return -1;
            }
            if (Convert.ToInt32(s1Splits[2]) > Convert.ToInt32(s2Splits[2]))
            {
                return 1;
            }
            else if (Convert.ToInt32(s1Splits[2]) < Convert.ToInt32(s2Splits[2]))
            {
                return -1;
            }
            
            return 0;
        }


        /// <summary>
        /// 获取文件中最大版本号
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private static KeyValuePair<string, string> GetMaxFileVersion(string[] files)
        {
            // Returns a pair of version and full path; empty strings for both mean nothing usable
            // was found.
            if (files == null || files.Length == 0)
            {
                return new KeyValuePair<string, string>("", "");
            }

            string version = "";
            string filename = "";

            foreach (string name in files)
            {
                string f = Path.GetFileNameWithoutExtension(name);

                // Only names with exactly three dot-separated parts, such as "4.8.0", are
                // considered; all others are skipped.
                if (f.Split('.').Length != 3)
                {
                    continue;
                }

                if (version == "")
                {
                    version = f;
                    filename = name;
                }
                else
                {
                    // Keeps the first qualifying name and replaces it only with a strictly higher
                    // version, so ties keep the earlier file.
                    if (VersionCompare(f, version) > 0)
                    {
                        version = f;
                        filename = name;
                    }
                }
            }

            return new KeyValuePair<string, string>(version, filename);
        }

        /// <summary>
        /// 文件夹中时间最晚的文件的文件名
        /// </summary>
        /// <param name="filePath">文件夹路径</param>
        /// <returns>文件名</returns>
        private  static KeyValuePair<string, string> GetNewFileVersion(string filePath)
        {
            string version = "";
            string filename = "";
            var directoryInfo = new DirectoryInfo(filePath);
            var files = directoryInfo.GetFiles();
            // An empty folder gives an empty pair.
            if (files != null && files.Count() <= 0)
            {
                return new KeyValuePair<string, string>("", "");
            }

            // The newest file by write time wins whatever its name, and its name without extension
            // becomes the version string.
            var fileInfo = files.OrderByDescending(p => p.LastWriteTime).First();
            version = Path.GetFileNameWithoutExtension(fileInfo.FullName);
            filename = fileInfo.FullName;

            return new KeyValuePair<string, string>(version, filename);
        }

        /// <summary>
        /// 检查是否需要升级，并执行升级
        /// </summary> 
        public static int CheckNUpdateDotNet(Action<string> startUpdateCall)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "DotNet\\";
            if (!Directory.Exists(path))
            {
                UpdateLog.GetLog().WriteLog("没有.net安装文件无需升级");
                return 0;
            }
            var files = Directory.GetFiles(path);
            if (files == null || files.Count() == 0)
            {
                UpdateLog.GetLog().WriteLog("没有.net安装文件无需升级");
                return 0;
            }
            var netVersion = GetNewFileVersion(path);

            // A missing key or value leaves v null, which counts as not installed and starts the
            // installer.
            var v = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full")?.GetValue("Version")?.ToString();

            if (string.IsNullOrEmpty(v) || VersionCompare(v, netVersion.Key) < 0)
            {
                startUpdateCall.Invoke("正在升级本机.net运行时环境");
                // Blocks until the installer exits and returns its exit code; a failure to start
                // is not caught here and reaches the caller.
                using (var p = Process.Start(netVersion.Value, "/q /norestart"))
                {
                    p.WaitForExit();
                    return p.ExitCode;
                }
            }
            else
            {
                UpdateLog.GetLog().WriteLog("已安装或有更高版本的.net框架，无需升级");
                return 0;
            }
        }

        /// <summary>
        /// 检查是否需要升级，并执行升级
        /// </summary>
        public static int CheckNUpdateVCRedist(Action<string> startUpdateCall)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "VCRedist\\";
            if (!Directory.Exists(path))
            {
                UpdateLog.GetLog().WriteLog("没有VCRedist安装文件无需升级");
                return 0;
            }
            var files = Directory.GetFiles(path);
            if (files == null || files.Count() == 0)
            {
                UpdateLog.GetLog().WriteLog("没有VCRedist安装文件无需升级");
                return 0;
            }
            var VCRedistVersion = GetNewFileVersion(path);

            var v = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x86")?.GetValue("Version")?.ToString();
            if (!string.IsNullOrEmpty(v))
            {
                // Removes every "v" character, such as a leading one, so VersionCompare can parse
                // the registry value.
                v = v.Replace("v", "");
            }
            if (string.IsNullOrEmpty(v) || VersionCompare(v, VCRedistVersion.Key) < 0)
            {
                startUpdateCall.Invoke("正在升级本机VC运行时环境");
                UpdateLog.GetLog().WriteLog("正在升级本机VC运行时环境(" + VCRedistVersion.Key + ")");
                int code = 0;
                try
                {
                    // Unlike the .NET check, errors here are only logged; an error before the exit
                    // code is read leaves code at 0, as if nothing had run.
                    var p = Process.Start(VCRedistVersion.Value, "/q /norestart");
                    p.WaitForExit();
                    code = p.ExitCode;
                    UpdateLog.GetLog().WriteLog(string.Format("升级本机VC运行时环境完成，ExitCode：{0}",code));
                }
                catch (Exception ex)
                {
                    UpdateLog.GetLog().WriteLog(ex.Message);
                }
                return code;
            }
            else
            {
                UpdateLog.GetLog().WriteLog("已安装或有更高版本的VC运行时，无需升级");
                return 0;
            }
        }

        public static void Restart()
        {
            Process process = new Process();
            // The reboot command is sent through the redirected standard input of a hidden command
            // shell; the process is not waited on.
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.StandardInput.WriteLine("shutdown -r -t 0");
        }
    }
}
