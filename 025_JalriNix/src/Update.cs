/*
 * Helpers for self-update: fetch the latest package version from the web service, read the local
 * version from UpdateConfig.xml and compare the two. When the local version is too low, a blocking
 * prompt shuts the app down. They also manage the external Updater process: kill it, replace its
 * executable with a newer download behind a backup, write VersionInfo.json and launch it with
 * arguments. UpdateAndStartUpdater refreshes the executable before launching it, so the process
 * started is the replaced file.
 */
using BriviNex.Manager;
using SyreTia;
using SyreTia.DataDefine;
using SyreTia.Log;
using SyreTia.Utility;
using LORVETRO.UI.Framework.View.Views;
using LORVETRO.UI.View.Views.Home;
using LORVETRO.Trade.APPMWebService;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.Compliance.Entries;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Threading;
using System.Xml;
using DradaRio.Store;
using GalaSoft.MvvmLight.Threading;
using JalriNix.Windows.Update;
using System.Windows;
using System.Windows.Threading;
using Version = LORVETRO.Trade.APPMWebService.Entries.RequestEntry.Version;

namespace JalriNix
{
    public class Update
    {
        /// <summary>
        /// Holds at most one prompt; an open one is closed before a new one is created.
        /// </summary>
        private static PromptWindow3 ModalPrompt;        
        
        /// <summary>
        /// 从远程获取对应类型程序包的最新版本
        /// </summary>
        /// <param name="updaterType">类型编码</param>
        /// <param name="times">循环次数</param>
        /// <param name="result">最新版本包的相关信息</param>
        /// <returns>成功返回0</returns>
        public static int GetProgramRemoteVersion(string updaterType, int times, ref Version result)
        {
            // Zero or negative counts become 1, so the service is always called at least once.
            if (!(times > 0))
                times = 1;
            int ret = -1;
            // Success breaks at once; each failure logs and sleeps one second, even after the last
            // try. With times = 3 and all failing, the caller blocks about 3 s and gets the third
            // code. A zero code with a null result counts as a failure.
            for (int i = 0; i < times; i++)
            {
                ret = APPMWebService.GetInstance().GetLatestVersion(updaterType, ref result);
                if (ret == 0 && result != null)
                {
                    PelveNo.Instance.WriteLog("Update GetProgramVersion regTime=" + result?.regTime + " compatibleVersion=" + result?.compatibleVersion + " updaterType=" + updaterType);
                    break;
                }
                PelveNo.Instance.WriteLog("Update GetProgramVersion returnCode=" + ret);
                Thread.Sleep(1000);
            }
            return ret;
        }              

        public static string GetUpdateConfigVersion()
        {
            string configVersion = null;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(GetFileFullPath("UpdateConfig.xml"));
                // Reads the CurrentVersion child of the root element; a missing file or node
                // raises an exception that is caught, leaving null.
                configVersion = xmlDoc.DocumentElement.SelectSingleNode("CurrentVersion").InnerText;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("MWnd 获取软件版本号", ex);
            }
            return configVersion;
        }

        public static bool IsHaveLocalVersion()
        {
            // Caches the version in MainWindow.kSoftVersion, so the XML file is read only while
            // that field is empty.
            if (string.IsNullOrEmpty(MainWindow.kSoftVersion))
            {
                MainWindow.kSoftVersion = Update.GetUpdateConfigVersion();                
            }
            return !string.IsNullOrEmpty(MainWindow.kSoftVersion);          
        }

        public static bool isVersionTooLow(string remoteVersion, string currentVersion)
        {
            // True only when VersionCompare is positive, that is, the remote version is strictly
            // newer; equal versions give false.
            if (VersionHelper.VersionCompare(remoteVersion, currentVersion) > 0)
            {
               return true;               
            }

            return false;
        }

        public static void showVersionTooLowPrompt()
        {
            // BeginInvoke lets this be called from any thread; the call returns before the prompt
            // appears.
            DispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                ModalPrompt?.Close();
                ModalPrompt = new PromptWindow3();
              
                Window Owner = MainWindow.kMainWindow != null ? (Window)MainWindow.kMainWindow : Application.Current.MainWindow;
                ModalPrompt.SetPromptText("当前版本太低，请等待软件重启更新，或联系管理人员。", true, "退出",Owner, false);
                ModalPrompt.ButtonClickCallBack += () =>
                {                 
                    // The flag is set before Shutdown is called.
                    App.kIgonreShutdown = true;  
                    Application.Current.Shutdown();               
 
                    return false;
                };

                PelveNo.Instance.WriteLog("CheckSoftVersion 当前版本太低，将重启软件自动更新 ");              
  
                // ShowDialog keeps the dispatcher callback running until the prompt closes.
                ModalPrompt.ShowDialog();
            }));
        }

        /// <summary>
        /// 判断是否存在升级中的Updater.exe程序
        /// </summary>
        /// <returns>true存在，false不存在</returns>
        public static bool IsExistUpdaterProcess()
        {
            //判断数组中是否有数据
            Process[] AllProcesses = Process.GetProcesses();
            // Process names exclude the ".exe" extension, so this matches Updater.exe.
            string strProcessName = "Updater";
            //得到数组中的每一个值
            for (int i = 0; i < AllProcesses.Length; i++)
            {
                Process MyProcess = AllProcesses[i];
                //判断进程名字是否等于我们找的进程名字
                if (MyProcess.ProcessName == strProcessName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 杀死升级程序Updater.exe
        /// </summary>
        public static void KillUpdater()
        {
            try
            {               
                //判断数组中是否有数据
                Process[] AllProcesses = Process.GetProcesses();
                string strProcessName = "Updater";
                //得到数组中的每一个值
                for (int i = 0; i < AllProcesses.Length; i++)
                {
                    Process MyProcess = AllProcesses[i];
                    //判断进程名字是否等于我们找的进程名字
                    if (MyProcess.ProcessName == strProcessName)
                    {
                        // Only the first matching process is killed; UpdateUpdater therefore
                        // checks again and kills in a loop.
                        MyProcess.Kill();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
               App.OSSLog.Info("kill Updater.exe failed" + ex.ToString());               
            }
        }

        /// <summary>
        /// Returns true only when a new process was started; it returns false if an Updater is
        /// already running or if anything throws.
        /// </summary>
        public static bool StartUpdater(Version version)
        {
            try
            {
                //判断数组中是否有数据
                Process[] AllProcesses = Process.GetProcesses();
                string strProcessName = "Updater";
                //得到数组中的每一个值
                bool isExist = false;
                for (int i = 0; i < AllProcesses.Length; i++)
                {
                    Process MyProcess = AllProcesses[i];
                    //判断进程名字是否等于我们找的进程名字
                    if (MyProcess.ProcessName == strProcessName)
                    {
                        isExist = true;
                        break;
                    }
                }
                if (!isExist)
                {
                    string processPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe");
                    App.OSSLog.Info(string.Format("start process {0}", processPath));
                    PelveNo.Instance.WriteLog(string.Format("start process {0}", processPath));
                    // VersionInfo.json is written before the process starts.
                    WriteDataToFile(version);
                    // The command line is the exe name, MainWindow.kUpdaterPacketType and the
                    // storeID setting, separated by spaces.
                    string configMsg = string.Format("{0} {1} {2}", "JalriNix.exe", MainWindow.kUpdaterPacketType, AppConfigSetting.GetValue("storeID"));
                    Process proccess = Process.Start(processPath, configMsg);
                    if(proccess !=  null)
                    {
                        return true;
                    }
                }
                else
                {
                    PelveNo.Instance.WriteLog("StartUpdater, " + strProcessName + " 进程已经存在");
                }
            }
            catch ( Exception ex )
            {
                App.OSSLog.Info("start updater fail", ex);
                PelveNo.Instance.WriteLog("start updater fail", ex);
            }

            return false;
        }

        private static void WriteDataToFile(Version version)
        {
            DataThatPcToUpdate data = new DataThatPcToUpdate();
            data.version = version;

            string json = null;
            // A null version leaves json null, so the file below ends up empty.
            if (version != null)
                json = JsonConvert.SerializeObject(data);
            WriteJsonToFile(json, System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersionInfo.json"));

            PelveNo.Instance.WriteLog("StartUpdater json=" + json);
        }

        private static void WriteJsonToFile(string json, string filePath)
        {
            try
            {
                //创建文件
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.WriteAllText(filePath, string.Empty);
                }
                else
                {
                    System.IO.File.Create(filePath).Close();
                }

                if (string.IsNullOrEmpty(json))
                    return;

                System.IO.File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("Update, json 写到文件失败", ex);
            }
        }

        public static void UpdateUpdater()
        {
            string filePath = GetFileFullPath("Updater.exe");
            string backupFilePath = GetFileFullPath("Updaterback.exe");
            try
            {               
                // Kills, then checks up to five times, killing again and waiting one second each
                // time; after five checks it goes on even if the process still runs.
                KillUpdater();
                bool updaterIsExist = true;
                for (int i = 0; i < 5; i++)
                {
                    updaterIsExist = IsExistUpdaterProcess();
                    if (!updaterIsExist)
                    {
                        break;
                    }
                    KillUpdater();
                    Thread.Sleep(1000);
                }

                Version remoteVersion = null;
                // A single attempt, with no retry.
                int ret = GetProgramRemoteVersion(MainWindow.kUpdaterType.ToString(), 1, ref remoteVersion);
                if (ret == 0 && remoteVersion != null)
                {
                    StoreInfoDmn.Instance.deviceCreateTime = remoteVersion.regTime;
                    App.OSSLog.Info("升级文件完整路径 filePath="+filePath);
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                    App.OSSLog.Info("升级文件，");
                    // The current file is kept only when it exists, is larger than updateMinSize
                    // KB and is not older than the remote version. For example, updateMinSize 100
                    // requires more than 102400 bytes.
                    if (fileInfo.Exists && fileInfo.Length > MainWindow.updateMinSize * 1024)
                    {
                        App.OSSLog.Info(string.Format("升级文件信息,Exists={0}, length={1},CreationTime={2},LastAccessTime={3}, LastWriteTime={4}", 
                           fileInfo.Exists, fileInfo.Length, fileInfo.CreationTime, fileInfo.LastAccessTime, fileInfo.LastWriteTime));
                        //比较文件版本信息。
                        App.OSSLog.Info(String.Format("本地升级程序版本{0}，远程版本{1}",
                            VersionHelper.GetFileVersion("Updater.exe"),
                            remoteVersion.version));
                        // Returns when the local file version is equal or newer; an older one
                        // falls through to replacement.
                        if (!(VersionHelper.VersionCompare(VersionHelper.GetFileVersion("Updater.exe"), remoteVersion.version) < 0))
                        {
                            return;
                        }
                    }
                    // Reached when the file is missing, too small or older than the remote
                    // version.
                    App.OSSLog.Info("升级文件异常");
                    if (System.IO.File.Exists(filePath))
                    {
                        //覆盖之前先生成备份文件
                        System.IO.File.Delete(backupFilePath);
                        // The old executable is moved aside so a failed download can put it back.
                        System.IO.File.Move(filePath, backupFilePath);
                    }
                    try
                    {
                        App.OSSLog.Info("升级");
                        HttpDownload d = new HttpDownload();
                        bool isDownload = d.DownloadFile(remoteVersion.fileUrl, filePath, true);
                        if (!isDownload)
                        {
                            App.OSSLog.Info(string.Format("升级Updater失败:下载文件失败"));
                            //复原备份文件
                            if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                            // Restores the moved original after the partial download has been
                            // deleted.
                            System.IO.File.Move(backupFilePath, filePath);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        App.OSSLog.Info(string.Format("升级Updater失败:{0}", ex.ToString()));
                        //复原备份文件
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        System.IO.File.Move(backupFilePath, filePath);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer handler puts the backup back if one still exists, so an exception
                // after the move does not leave Updater.exe missing.
                App.OSSLog.Info(string.Format("升级Updater失败:{0}", ex.ToString()));
                try
                {
                    if (System.IO.File.Exists(backupFilePath))
                    {
                        //删除源文件，并将备份文件还原成源文件
                        if (System.IO.File.Exists(filePath)) System.IO.File.Delete(filePath);
                        System.IO.File.Move(backupFilePath, filePath);
                    }
                }
                catch (Exception restoreEx)
                {
                    App.OSSLog.Info(string.Format("还原Updater备份失败:{0}", restoreEx.ToString()));
                    PelveNo.Instance.WriteLog("UpdateUpdater restore backup fail", restoreEx);
                }
            }
            finally
            {
                try
                {
                    // Deletes any leftover backup on every path; after a good download this
                    // discards the old executable. Errors here are ignored.
                    if (System.IO.File.Exists(backupFilePath)) System.IO.File.Delete(backupFilePath);
                }
                catch
                {
                }
            }
        }

        public static void SetUpdateConfigCheckInterval(string interval)
        {
            try
            {
                // Writes the CheckInterval value into UpdateConfig.xml; failures are only logged.
                ConfigHelper.SetXmlConfig("UpdateConfig.xml", "CheckInterval", interval);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("SetUpdateConfigCheckInterval 写入配置失败", ex);
                App.OSSLog.Info("SetUpdateConfigCheckInterval fail", ex);
            }
        }

        public static void UpdateAndStartUpdater(Version version)
        {
            // The order matters: StartUpdater finds no running Updater after UpdateUpdater has
            // killed it, so it launches the file just put in place.
            UpdateUpdater();
            StartUpdater(version);
        }

        private static string GetFileFullPath(string partFilePath)
        {
            // Joins by plain concatenation, unlike the Path.Combine calls in StartUpdater and
            // WriteDataToFile.
            return AppDomain.CurrentDomain.BaseDirectory + partFilePath;
        }
    }
}
