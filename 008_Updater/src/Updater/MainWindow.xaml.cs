/*
 * Checks a server for a newer release of a main program and, when an update is due, stops that
 * program, downloads the package, unpacks it over the install directory and starts the program
 * again. The constructor collects its settings from VersionInfo.json, the XML config files and its
 * arguments. Window_Loaded hides the window and runs CheckRedistUpdate and then CheckUpdate on a
 * background task. It always finishes by restarting the main program and closing the window.
 * CheckVersionAndUpdate drives GetVersion, the idle wait, KillMain and Update, and they share
 * versionInfo and currentVersion. Timestamp JSON files limit how often checks run, using the
 * CheckInterval setting in seconds.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using System.IO;
using System.Text;
using Updater.Entity.Trade.APPMWebService;
using Version = Updater.Entity.Trade.APPMWebService.Version;

using SyreTia.DataDefine;
using LORVETRO.DALDADEX.Utility;

namespace Updater
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 全局变量

        /// <summary>
        /// Returns true once a second process named "Updater" is found, which means another
        /// instance is running besides this one. Any failure while listing processes counts as "not
        /// running", so startup continues.
        /// </summary>
        public static bool IsThisRun()
        {
            try
            {
                var processes = Process.GetProcesses();
                // Process.ProcessName carries no ".exe" suffix, and the match is exact and
                // case-sensitive.
                const string processName = "Updater";
                int count = 0;
                for (int i = 0; i < processes.Length; i++)
                {
                    if (processes[i].ProcessName == processName)
                    {
                        count++;
                        if (count > 1)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Launches the program from the application base directory unless a process with the same
        /// name, minus its extension, already exists. Errors are logged, never thrown, so every
        /// caller can use it as a best-effort restart.
        /// </summary>
        public static void StartMain(string sProgramName)
        {
            UpdateLog.GetLog().WriteLog("准备 StartMain " + sProgramName);
            try
            {
                Process[] processes = Process.GetProcesses();
                // Drops the last four characters to turn a file name into a process name, for
                // example "Main.exe" becomes "Main". A name shorter than four characters, or a
                // null name, throws here and ends up in the catch below.
                string processName = sProgramName.Substring(0, sProgramName.Length - 4);
                bool isRuning = false;
                for (int i = 0; i < processes.Length; i++)
                {
                    if (processes[i].ProcessName == processName)
                    {
                        isRuning = true;
                        break;
                    }
                }
                if (!isRuning)
                { 
                    string filePath = GetFileAbsolutePath(sProgramName);
                    UpdateLog.GetLog().WriteLog("Process Start " +filePath);
                    // A missing file is only logged; Process.Start is still attempted, and its
                    // exception is caught and logged by the outer catch.
                    if (!File.Exists(filePath))
                    {
                        UpdateLog.GetLog().WriteLog("StartMain " + sProgramName +"，文件不存在，filePath=" +filePath);
                    }
                    Process.Start(filePath);
                }
                else
                {
                    UpdateLog.GetLog().WriteLog("StartMain 已经存在" + sProgramName +"进程");
                }
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog(ex.ToString()); 
            }
        }
        /// <summary>
        /// Path.Combine returns partPath itself when partPath is already rooted, so absolute
        /// program paths pass through unchanged.
        /// </summary>
        private static string GetFileAbsolutePath(string partPath)
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;

            var absulotePath = System.IO.Path.Combine(baseDirectory, partPath);

            return absulotePath;
        }

        /// <summary>
        /// Returns the first process whose name matches exactly, or null when none does.
        /// </summary>
        private static Process FindProcessByName(string processName)
        {
            var processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                if (process.ProcessName == processName)
                    return process;
            }
            return null;
        }

        /// <summary>
        /// Uses the same four-character extension strip as StartMain and KillMain; any exception is
        /// swallowed and reported as "no process".
        /// </summary>
        private static bool IsHaveProcess(string processName)
        {
           
                try
                { 
                    string sName = processName.Substring(0, processName.Length - 4);
                    Process otherProcess = FindProcessByName(sName);
                    if (otherProcess != null)
                    {
                        return true;
                    }
                }
                catch
                {
                }
            
                return false;
           
        }

        /// <summary>
        /// Kills the first matching process, waits one second and looks again, repeating until no
        /// process with that name is found. Individual Kill failures are logged and the loop keeps
        /// going. Failures outside the loop, such as a name too short to strip, are logged and
        /// rethrown wrapped, so callers must be ready for an exception.
        /// </summary>
        public static void KillMain(string sProgramName)
        {
            UpdateLog.GetLog().WriteLog("准备 KillMain " + sProgramName + "进程");
            try
            { 
                string sName = sProgramName.Substring(0, sProgramName.Length - 4);
                Process otherProcess = FindProcessByName(sName);
                do
                {
                    try
                    {
                        otherProcess?.Kill();
                    }
                    catch (Exception ex)
                    {
                        UpdateLog.GetLog().WriteLog("kill "  + sProgramName +"失败", ex);
                    }

                    // The pause gives a killed process time to exit before the next lookup, so
                    // every call takes at least one second even when the first kill succeeds.
                    Thread.Sleep(1000);
                    otherProcess = FindProcessByName(sName);
                }
                while (otherProcess != null);
                UpdateLog.GetLog().WriteLog("KillMain " + sProgramName + "进程 执行完成");
            }
            catch (Exception ex) 
            {
                UpdateLog.GetLog().WriteLog("结束进程" + sProgramName +"失败", ex);
                throw new Exception("结束进程失败", ex);
            }
        }

        

        public static int VersionCompare(string s1, string s2)
        {
            if (s1 == null || s2 == null)
            {
                return 0;
            }
            string[] s1Array = s1.Split('.');
            string[] s2Array = s2.Split('.');
            if (s1Array.Length != 4 || s2Array.Length != 4)
            {
                return 0;
            }
            if (Convert.ToInt32(s1Array[0]) > Convert.ToInt32(s2Array[0]))
            {
                return 1;
            }
            if (Convert.ToInt32(s1Array[0]) < Convert.ToInt32(s2Array[0]))
            {
                return -1;
            }
            if (Convert.ToInt32(s1Array[1]) > Convert.ToInt32(s2Array[1]))
            {
                return 1;
            }
            if (Convert.ToInt32(s1Array[1]) < Convert.ToInt32(s2Array[1]))
            {
                return -1;
            }
            if (Convert.ToInt32(s1Array[2]) > Convert.ToInt32(s2Array[2]))
            {
                return 1;
            }
            if (Convert.ToInt32(s1Array[2]) < Convert.ToInt32(s2Array[2]))
            {
                return -1;
            }
            if (Convert.ToInt32(s1Array[3]) > Convert.ToInt32(s2Array[3]))
            {
                return 1;
            }
            if (Convert.ToInt32(s1Array[3]) < Convert.ToInt32(s2Array[3]))
            {
                return -1;
            }
            return 0;
        }
        #endregion

        #region 字段
        //文件处理
        string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The store id sent to the version service together with the program type and account.
        /// </summary>
        private long storeId;
        //HttpDownload
        string updateUrl = string.Empty;
        /// <summary>
        /// The downloader; its percentage callback is set in Update before each download.
        /// </summary>
        HttpDownload download = new HttpDownload();
        /// <summary>
        /// Performs backup, unzip and rollback. Its LatestFileName and Error are read after a
        /// failed step to build the status text.
        /// </summary>
        FileOperator fileHandler = new FileOperator();

        //程序名称
        string programeName = string.Empty;
        //程序类型
        string programType = string.Empty;
        //程序当前版本
        string currentVersion = string.Empty;
        //客户端账号
        string doctAcct = "";
        //下载线程
        Thread downloadThread;
        //升级服务
        APPMWebService appmService;
        //版本信息
        Version versionInfo = null;
        //升级参数
        UpdateProgramArg processParam;

        /// <summary>
        /// Asked by CheckIsBusy whether the main program is busy; a result of 1 means busy.
        /// </summary>
        IProcessMonitor processApp = new ProcessImp();

        #endregion

        #region 构造函数
       
        /// <summary>
        /// The order matters here. Fallback names are resolved and a duplicate instance exits
        /// before InitializeComponent runs, so an exiting instance never builds its UI. A program
        /// name found in VersionInfo.json replaces an empty argument. When both are empty, a
        /// default name is picked by ConfigHelper.IsPCType() and that program is killed at once,
        /// and KillMain can throw out of this constructor.
        /// </summary>
        public MainWindow(string programeName, string programType, long storeId, string doctAcct)
        {
            var argsJson = ReadTextFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersionInfo.json"));
            this.processParam = DeserializeVersionFromJson(argsJson);
            if (string.IsNullOrEmpty(programeName))
            {
                programeName = processParam?.programName;
            }
            if (string.IsNullOrEmpty(programeName))
            {
                UpdateLog.GetLog().WriteLog("MainWindow programeName is null KillMain");
                if (ConfigHelper.IsPCType())
                {
                    programeName = "JalriNix.exe";
                }
                else
                {
                    programeName = "ServiceTerminal.exe";
                }
                KillMain(programeName);
            }
            if (programeName == "")
            {
                Environment.Exit(0);
            }
            // When another updater instance is already running, this one only makes sure the main
            // program is started and then ends the whole process.
            if (IsThisRun())
            {
                UpdateLog.GetLog().WriteLog("MainWindow IsThisRun StartMain " + programeName);
                StartMain(programeName);
                Environment.Exit(0);
            }
            InitializeComponent();
            try
            {
                // A failed read is only logged; the fallback below runs when the resulting URL is
                // empty.
                updateUrl = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "UpdateUrl");
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog(ex.ToString());
            }

            if (updateUrl.Length == 0)
            {
                // The fallback URL is the AppmUrl from NetConfig.xml with
                // "phar!getClientVersion.ft" appended directly, so AppmUrl must already end with
                // the right separator.
                updateUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl") + "phar!getClientVersion.ft";
            }
            this.programeName = programeName;
            this.programType = programType;
            // The installed version that VersionCompare checks against the server. Update rewrites
            // it in memory and in the file after a successful install.
            this.currentVersion = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");
            this.storeId = storeId;
            this.doctAcct = doctAcct;
            // programeName is already non-empty here, so only an empty programType can be filled
            // from the arguments.
            InitPropertyFromArgs(processParam);

            try
            {
                UpdateLog.GetLog().WriteLog(string.Format("更新程序初始化完成，主程序名称：{0}，升级地址：{1}，程序类型：{2}，当前版本：{3}，药店id：{4}, argsJson:{5}。",
                    programeName, updateUrl, programType, currentVersion, storeId, argsJson));
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Returns null when the file is absent; read errors are not caught here.
        /// </summary>
        private string ReadTextFromFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                return File.ReadAllText(filePath);
            }

            return null;
        }

        /// <summary>
        /// Returns null for empty input or when deserialization fails, logging only the stack
        /// trace. The constructor then carries on with no arguments.
        /// </summary>
        private UpdateProgramArg DeserializeVersionFromJson(string json)
        {
            try
            {
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }

                return JsonHelper.Deserialize<UpdateProgramArg>(json, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog("反序列化args 失败  error=" + ex.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Fills only fields that are still empty, so explicit constructor values always win over
        /// the JSON file.
        /// </summary>
        private void InitPropertyFromArgs(UpdateProgramArg args)
        {
            if (args == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(programeName) && !string.IsNullOrEmpty(args.programName))
            {
                programeName = args.programName;
            }


            if (string.IsNullOrEmpty(programType) && !string.IsNullOrEmpty(args.type))
            {
                programType = args.type;
            }
        }

        /// <summary>
        /// A version record is usable only when version, compatibleVersion and fileUrl are all
        /// non-empty; changeLog and regTime are not checked.
        /// </summary>
        private bool IsVersionEnable(Version v)
        {
            if (v == null || string.IsNullOrEmpty(v.compatibleVersion) || string.IsNullOrEmpty(v.version) || string.IsNullOrEmpty(v.fileUrl))
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Restarts the main program whenever the window closes. StartMain does nothing if the
        /// program is already running.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            UpdateLog.GetLog().WriteLog("Window_Closed StartMain " + programeName);
            StartMain(programeName);
        }

        /// <summary>
        /// Hide only makes the window invisible; the background task keeps running and still closes
        /// the window when it ends.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            if (downloadThread != null)
            {
                if (downloadThread.IsAlive)
                {
                    downloadThread.Abort();
                }
            }
            string status = "自动更新，从" + nowVersion + "版本升级到" + this.versionInfo?.version + "版本。";
            UpdateLog.GetLog().WriteLog("自动更新", status + "用户取消了自动更新");
            Hide();
        }

        /// <summary>
        /// The window is hidden at once, so the user sees it only when a runtime install or a
        /// program update actually starts.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Hide();
            int millSeconds = 3600;
            try
            {
                millSeconds = Convert.ToInt32(ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CheckInterval"));
            }
            catch (Exception exx)
            {
                UpdateLog.GetLog().WriteLog("自动更新读取更新时间失败:" + exx.ToString());
            }

            // The checks block on sleeps, downloads and process waits, so they run off the UI
            // thread. The finally block restarts the main program and closes the window on the UI
            // thread even if a check throws.
            Task task = new Task(() => {
                try
                {
                    CheckRedistUpdate();
                    UpdateLog.GetLog().WriteLog("准备开始执行CheckUpdate");
                    CheckUpdate();
                }
                finally
                {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        UpdateLog.GetLog().WriteLog("Window_Loaded 升级结束， StartMain " + programeName);
                        StartMain(programeName);
                        UpdateLog.GetLog().WriteLog("更新检测结束，关闭升级程序!");
                        Hide();
                        Close();
                    }));
                }
            });
            task.Start();
        }

        /// <summary>
        /// Typed delegates let Dispatcher.BeginInvoke pass arguments through its object array.
        /// </summary>
        private delegate void EventShowPercent(double nPer,double dSpeed);
      
        private delegate void EventVoid();
        private delegate void EventShowTip(string tip);
        /// <summary>
        /// The speed is taken as KB/s and switched to MB/s above 1024, shown with one decimal. For
        /// example, 2048 is shown as "2.0MB/s". It must run on the UI thread, which PercentCallBack
        /// ensures.
        /// </summary>
        public void ShowPercent(double dPer,double dSpeed)
        {
            string unit = "KB";
            if (dSpeed > 1024)
            {
                dSpeed = dSpeed / 1024;
                unit = "MB";
            }
            this.tips.Content = string.Format("下载中... {0:0.0}{1}/s", dSpeed, unit);
            (this.progress).ShowPercent(dPer);
        }
        public void HideThis()
        {
            Hide();
        }
        public void ShowTip(string tip)
        {
            tips.Content = tip;
        }
        /// <summary>
        /// Resets the bar to zero and swaps the loading indicator for the progress bar.
        /// </summary>
        private void ShowProgress()
        {
            (this.progress).ShowPercent(0);
            this.progress.Visibility = Visibility.Visible;
            this.loading.Visibility = Visibility.Hidden;
        }
        private void HideProgress()
        {
            this.progress.Visibility = Visibility.Hidden;
            (this.progress).ShowPercent(0);
        }
        /// <summary>
        /// Shows the indeterminate loading indicator instead of the progress bar, for steps with no
        /// percentage.
        /// </summary>
        private void ShowLoad()
        {
            this.progress.Visibility = Visibility.Hidden;
            this.loading.Visibility = Visibility.Visible;
        }
        private void HideLoading()
        {
            this.loading.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// On the PC type the main program is never reported busy; otherwise busy means
        /// AppIsWorking() returns 1. Any exception counts as "not busy", which lets the update go
        /// ahead.
        /// </summary>
        private bool CheckIsBusy()
        {
            try
            {
                if (ConfigHelper.IsPCType())
                {
                    return false;
                }
                if (processApp.AppIsWorking() == 1)
                {
                    return true;
                }
            }
            catch {

            }
            return false;
        }
       
        /// <summary>
        /// Returns true when the timestamp file is missing or its stored time is at least
        /// CheckInterval old. Despite the variable name, the interval is compared in seconds. For
        /// example, with CheckInterval 3600 and a check 30 minutes ago, 1800 &lt; 3600 gives false.
        /// An unreadable setting keeps the default of 3600. If the stored time stays
        /// DateTime.MinValue, the difference is huge and the check is due.
        /// </summary>
        public bool isUpdateTimeExpire(string jsonFile)
        {
            if (File.Exists(jsonFile)){
                int millSeconds = 3600;
                try
                {
                    millSeconds = Convert.ToInt32(ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CheckInterval"));
                }
                catch { }
                DateTime time = DateTime.MinValue;

                JsonHelper.ReadObjectFromFile(jsonFile, ref time);

                if ((DateTime.Now - time).TotalSeconds < millSeconds)
                {
                    UpdateLog.GetLog().WriteLog("距上次检测更新时间不足检测更新周期，跳过检测");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the current time to lastupdatetime.json after every completed attempt, successful
        /// or not. The next run's non-forced path reads this time to decide whether to check again.
        /// Exceptions are logged and reported as false.
        /// </summary>
        public bool CheckUpdate()
        {
            
            bool isUpdateSuccess = false;
            try
            {
                isUpdateSuccess = CheckVersionAndUpdate();

                string jsonFile = AppDomain.CurrentDomain.BaseDirectory + "lastupdatetime.json";

                JsonHelper.SaveObjectToFile(jsonFile, DateTime.Now);

                return isUpdateSuccess;
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog("CheckUpdate 异常", ex);
            }

            return isUpdateSuccess;
        }

        /// <summary>
        /// Runs one pass unless the local version is older than the server's compatibleVersion. In
        /// that case isRepeatedTry forces repeated passes, 10 seconds apart, until an update
        /// succeeds. In a do-while, continue jumps to the loop condition, so continue ends a
        /// non-forced run just as break does.
        /// </summary>
        private bool CheckVersionAndUpdate()
        {
            bool isUpdateSuccess = false;
            bool isRepeatedTry = false;
            int tryNumber = 0;
            do
            {
                
                try
                {
                    string error = null;
                    int code = GetVersion(ref error);
                    // A failed lookup ends the first pass, because isRepeatedTry is still false.
                    // In a forced run it retries after the pause in finally.
                    if (code != 0)
                    {
                        UpdateLog.GetLog().WriteLog(string.Format("检测更新失败:code={0},msg={1}", code, error));

                        if (!isRepeatedTry)
                        {
                            break;
                        }

                        continue;
                    }


                    UpdateLog.GetLog().WriteLog("versionInfo=" + JsonHelper.Serialize(versionInfo, Encoding.UTF8));

                    if (!IsVersionEnable(versionInfo))
                    {
                        UpdateLog.GetLog().WriteLog("检测更新完成，获取版本信息code等于0，但是缺少远程版本信息，认为不需要升级");
                        break;
                    }
                    // A result of 0 also covers malformed or null versions, so they stop the
                    // update as "already latest".
                    int versionCompare = VersionCompare(currentVersion, versionInfo.version.Trim());
                    if (versionCompare >= 0)
                    {
                        UpdateLog.GetLog().WriteLog("检测更新完成，本地已经是最新，本地版本:" + currentVersion + "，服务器版本:" + versionInfo.version);
                        break;
                    }
                    isRepeatedTry = VersionCompare(currentVersion, versionInfo.compatibleVersion.Trim()) < 0;

                    if (!isRepeatedTry)
                    {
                        string jsonFile = AppDomain.CurrentDomain.BaseDirectory + "lastupdatetime.json";
                        if (!isUpdateTimeExpire(jsonFile))
                        {
                            UpdateLog.GetLog().WriteLog("检测更新完成，版本高于最低版本，且距上次升级时间不到指定时间。");
                            break;
                        }
                    }

                    

                    // Returns true if the program is still busy after about five seconds. A forced
                    // update retries later; an optional one is dropped for this run.
                    if (WaitNoBusyUnti(1000 * 5))
                    {
                        UpdateLog.GetLog().WriteLog("主程序 " + programeName + " 一直没有空闲，不进行升级操作");
                        if (isRepeatedTry)
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }

                    // The window becomes visible only now, when an install is about to begin.
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        Show();
                        ShowLoad();
                        HideProgress();
                    }));

                    //升级前，如果主程序还在则杀死进程
                    if (IsHaveProcess(programeName))
                    {
                        UpdateLog.GetLog().WriteLog("KillMain 主程序 " + programeName);
                        KillMain(programeName);
                    }

                    //检查当前目录下是否有Update文件夹，没有则创建一个
                    if (!Directory.Exists(baseDirectory + "Update"))
                    {
                        Directory.CreateDirectory(baseDirectory + "Update");
                    }

                    // A failed update resets the UI and continues, which retries only in forced
                    // mode.
                    if (Update(versionInfo.fileUrl))
                    {
                        isUpdateSuccess = true;
                        break;
                    }
                    else
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ShowTip("");
                            HideProgress();
                            ShowLoad();
                        }));
                        continue;
                    }
                 
                }
                catch (Exception ex)
                {
                    // Any exception, for example KillMain's rethrow, ends the loop even in forced
                    // mode.
                    UpdateLog.GetLog().WriteLog("更新失败出现系统异常," + ex.ToString());
                    break;
                }
                finally
                {
                    // Placed in finally so the 10-second pause runs after every failed forced
                    // pass, including passes that leave by continue or break.
                    if (isRepeatedTry && !isUpdateSuccess)
                    {
                        Thread.Sleep(1000 * 10);
                    }
                    tryNumber++;
                }
            }
            while (isRepeatedTry && !isUpdateSuccess);

            return isUpdateSuccess;
           
        }

        /// <summary>
        /// Polls CheckIsBusy every 50 ms for millSeconds / 50 rounds; 5000 gives 100 checks.
        /// Returns true if the program is still busy at the end. A value below 50 gives zero rounds
        /// and returns true without checking.
        /// </summary>
        private bool WaitNoBusyUnti(int millSeconds)
        {
            bool isBusy = true;
            int delayMillSeconds = 50;
            int count =  millSeconds / delayMillSeconds;


            for (int i = 0; i < count; i++ ) {
                isBusy = CheckIsBusy();
                if (!isBusy)
                {
                    break;
                }
                Thread.Sleep(delayMillSeconds);
            }

            return isBusy;
        
        }

        //获取最新版本
        private int GetVersion(ref string error)
        {
            // A version supplied in VersionInfo.json is used for the first pass only. Clearing it
            // makes later forced passes ask the server instead of retrying the same record
            // forever.
            if (IsVersionEnable(processParam?.version))
            {
                versionInfo = processParam.version;
                processParam.version = null;//避免死循环
                return 0;
            }

            // Created lazily and reused across retry passes.
            if (appmService == null)
            {
                appmService = new APPMWebService();
            }

            UpdateLog.GetLog().WriteLog("调用GetLatestVersion ");
            // A return of 0 means success. versionInfo and error are filled through ref.
            return appmService.GetLatestVersion(updateUrl, programType, storeId, doctAcct, ref versionInfo, ref error);
        }

        /// <summary>
        /// Invoked by the downloader, presumably off the UI thread, so the display update is queued
        /// onto the dispatcher.
        /// </summary>
        public void PercentCallBack(double dPer,double dSpeed)
        {
            this.Dispatcher.BeginInvoke(new EventShowPercent(ShowPercent),new object[] { dPer,dSpeed});
        }

        string nowVersion = "";
        /// <summary>
        /// Runs download, backup, unzip and, on success, records the new version. A failed unzip
        /// triggers a rollback and a log of mismatched moves. strStatus gathers a summary that the
        /// finally block logs for every outcome, including exceptions.
        /// </summary>
        private bool Update(string fileUrl)
        {
            StringBuilder strStatus = new StringBuilder();
            try
            {   
                this.Dispatcher.BeginInvoke(new Action(()=>{
                    ShowProgress();
                    HideLoading();
                    this.Dispatcher.BeginInvoke(new EventShowTip(ShowTip), new object[] { "下载中..." });
                }));

                strStatus.Append("自动更新，从");
                strStatus.Append(currentVersion);
                strStatus.Append("版本升级到");
                strStatus.Append(versionInfo.version);
                strStatus.Append("版本，");
                download.SetPercentCall(PercentCallBack);
                //先下载文件
                string fileName = System.IO.Path.GetFileName(fileUrl);
               
                UpdateLog.GetLog().WriteLog("开始下载文件");
                // The package is saved under the Update folder with the last segment of the URL as
                // its name, so a URL ending in "/app.zip" is stored as "Update\app.zip".
                if (!download.DownloadFile(fileUrl, baseDirectory + "Update\\" + fileName))
                {
                    strStatus.Append("升级失败，原因：下载文件失败。LatestFileName=");
                    strStatus.Append(fileHandler.LatestFileName);
                    strStatus.Append(", error=");
                    strStatus.Append(fileHandler.Error);
                    return false;
                }
                UpdateLog.GetLog().WriteLog("下载文件成功");
                this.Dispatcher.BeginInvoke(new EventVoid(ShowLoad));
                this.Dispatcher.BeginInvoke(new EventShowTip(ShowTip), new object[] { "备份中..." });
               


                // Filled by BackUpFile with each move it makes, later matched against the rollback
                // moves.
                List<FileMoveInfo> backFileInfos = new List<FileMoveInfo>();
                UpdateLog.GetLog().WriteLog("开始备份文件");
                if (!fileHandler.BackUpFile(ref backFileInfos))
                {
                    strStatus.Append("升级失败，原因：备份文件失败。LatestFileName=");
                    strStatus.Append(fileHandler.LatestFileName);
                    strStatus.Append(", error=");
                    strStatus.Append(fileHandler.Error);
                    return false;
                }
                UpdateLog.GetLog().WriteLog("备份文件结束");
                this.Dispatcher.BeginInvoke(new EventShowTip(ShowTip), new object[] { "解压中..." });
                UpdateLog.GetLog().WriteLog("开始解压文件");
                // In forced mode this call can retry without limit until unpacking succeeds.
                bool isSuccess = UnZipFile(fileName);
                UpdateLog.GetLog().WriteLog($"解压文件结束，isSuccess={isSuccess}， error={fileHandler.Error}");
                if (!isSuccess)
                {
                    strStatus.Append("升级失败，原因：解压文件失败。LatestFileName=");
                    strStatus.Append(fileHandler.LatestFileName);
                    strStatus.Append(", error=");
                    strStatus.Append(fileHandler.Error);

                    //如果升级失败，需要恢复文件备份
                    UpdateLog.GetLog().WriteLog("开始恢复备份的文件");
                    List<FileMoveInfo> rollBackFileInfos = new List<FileMoveInfo>();
                    // Filled with the moves the rollback made, so LogRecordUnRollBackFile can
                    // compare them with the backup moves.
                    if (!fileHandler.RollBackFile(ref rollBackFileInfos))
                    {
                        strStatus.Append(" 恢复备份失败。LatestFileName=");
                        strStatus.Append(fileHandler.LatestFileName);
                        strStatus.Append(", error=");
                        strStatus.Append(fileHandler.Error);
                    }
                   
                    UpdateLog.GetLog().WriteLog("恢复备份文件结束");

                    LogRecordUnRollBackFile(backFileInfos, rollBackFileInfos);
                    
                    return false;
                }
                // Updated in memory as well as in UpdateConfig.xml, so later comparisons in this
                // run see the installed version.
                currentVersion = versionInfo.version;
                //修改当前文件版本为上次下载文件的版本
                ConfigHelper.SetXmlConfig("UpdateConfig.xml", "CurrentVersion", versionInfo.version);

                // Removes the downloaded package and the Update folder after a successful install.
                Directory.Delete(baseDirectory + "Update\\", true);

                strStatus.Append("升级成功。");
                return true;
            }
            catch (Exception ex)
            {
                strStatus.Append("升级失败，升级程序出现了异常：" + ex.ToString());
                return false;
            }
            finally
            {
                UpdateLog.GetLog().WriteLog("自动更新", strStatus.ToString());
            }
        }

        /// <summary>
        /// Logs backup moves that no rollback reversed, then rollback moves with no matching
        /// backup, to help repair a half-restored install.
        /// </summary>
        private void LogRecordUnRollBackFile(List<FileMoveInfo> backFileInfos, List<FileMoveInfo> rollBackFileInfos)
        {
            UpdateLog.GetLog().WriteLog("备份未恢复的文件");

            List<FileMoveInfo> unRollBackInfos = GetUnRollBackFileInfos(backFileInfos, rollBackFileInfos);
            
            if (unRollBackInfos?.Count > 0)
            {
                unRollBackInfos.ForEach(LogRecordFileMoveInfo);
            }

            UpdateLog.GetLog().WriteLog("多备份的文件");

            List<FileMoveInfo> redundantRollBackInfos = GeRedundantRollBacktFileInfos(backFileInfos, rollBackFileInfos);
            
            if (redundantRollBackInfos?.Count > 0)
            {
                redundantRollBackInfos.ForEach(LogRecordFileMoveInfo);
            }
        }

        /// <summary>
        /// A backup move counts as restored when some rollback move reverses it, with rollback
        /// source equal to backup destination and rollback destination equal to backup source. For
        /// example, backup A→B is matched by rollback B→A. With no backups it returns null; with no
        /// rollbacks it returns every backup move.
        /// </summary>
        private List<FileMoveInfo> GetUnRollBackFileInfos(List<FileMoveInfo> backFilePaths, List<FileMoveInfo> rollBackFilePaths)
        {
            if (backFilePaths == null || backFilePaths.Count == 0)
            {
                return null;
            }
            if (rollBackFilePaths == null || rollBackFilePaths.Count == 0)
            {
                return backFilePaths;
            }
            return backFilePaths.Where((FileMoveInfo backInfo) => 
                rollBackFilePaths.Find((rollBackInfo) =>
                    rollBackInfo.SourcePath == backInfo.DestinationPath && rollBackInfo.DestinationPath == backInfo.SourcePath
                ) == null).ToList();
        }

        /// <summary>
        /// The mirror of GetUnRollBackFileInfos: returns rollback moves that reverse no backup
        /// move. It returns null with no rollbacks and all rollback moves when there were no
        /// backups.
        /// </summary>
        private List<FileMoveInfo> GeRedundantRollBacktFileInfos(List<FileMoveInfo> backFilePaths, List<FileMoveInfo> rollBackFilePaths)
        {
            if (rollBackFilePaths == null || rollBackFilePaths.Count == 0)
            {
                return null;
            }
            if (backFilePaths == null || backFilePaths.Count == 0)
            {
                return rollBackFilePaths;
            }
            return rollBackFilePaths.Where((FileMoveInfo rollBackInfo) =>
                backFilePaths.Find((backInfo) =>
                    rollBackInfo.SourcePath == backInfo.DestinationPath && rollBackInfo.DestinationPath == backInfo.SourcePath
                ) == null).ToList();
        }

        private void LogRecordFileMoveInfo(FileMoveInfo info)
        {
            if (info != null)
            {
                UpdateLog.GetLog().WriteLog("原地址：" + info.SourcePath + ", 目标地址：" + info.DestinationPath);
            }
        }

        /// <summary>
        /// An optional update gets a single unzip attempt. A forced one, where the local version is
        /// below compatibleVersion, retries every 10 seconds until it succeeds. It logs the first
        /// failure and then every tenth one, at count 0, 10, 20 and so on.
        /// </summary>
        private bool UnZipFile(string fileName)
        {
            int versionCompare = VersionCompare(currentVersion, versionInfo.compatibleVersion.Trim());
            if (versionCompare >= 0)
            {
                return fileHandler.UnZipFile(baseDirectory + "Update\\" + fileName, baseDirectory);
            }

            bool isSuccess = false;
            int count = 0;
            while (true)
            {
                isSuccess = fileHandler.UnZipFile(baseDirectory + "Update\\" + fileName, baseDirectory);
                if (isSuccess)
                {
                    return isSuccess;
                }
                if (count % 10 == 0)
                {
                    UpdateLog.GetLog().WriteLog($"解压文件，isSuccess={isSuccess}， error={fileHandler.Error}");
                }
                count++;
                Thread.Sleep(10 * 1000);

            }
        }

        /// <summary>
        /// Installs .NET and, on the PC type only, VC runtime updates, each limited by its own
        /// timestamp file. Codes 0 and 3010 count as success, and 3010 marks that a restart is
        /// needed. Any other code is logged and returns early, which skips the VC step and the
        /// restart. The finally block still runs, so the window is hidden afterwards.
        /// </summary>
        private void CheckRedistUpdate()
        {
            int dotnetCode = 0;
            int vcruntimeCode = 0;
            try
            {
                bool isReStart = false;
                UpdateLog.GetLog().WriteLog("准备检测本机.NET运行时是否需要升级");
                
                string dotNetJsonFile = AppDomain.CurrentDomain.BaseDirectory + "dnetlastupdatetime.json";
                if (isUpdateTimeExpire(dotNetJsonFile))
                {

                    dotnetCode = RedistHelper.CheckNUpdateDotNet(progress =>
                        {
                            // Each progress report stops the main program first, then shows the
                            // window and the progress text on the UI thread.
                            KillMain(programeName);
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    // The window is shown only on the first report; later reports
                                    // only change the tip text.
                                    if (Visibility != System.Windows.Visibility.Visible)
                                    {
                                        Show();
                                        ShowLoad();
                                    }
                                    ShowTip(progress);
                                }
                                catch
                                {

                                }
                            }));
                        }
                    );

                    // 0: Success (no errors occurred). 
                    //1602: The user canceled installation.
                    //1638: Another version of this product is already installed.Installation of this version cannot continue.To configure or remove the existing version of this product, use Add/Remove Programs on the Control Panel.
                    //3010: A restart is required to complete the installation.This message indicates success.
                   
                    switch (dotnetCode)
                    {
                        case 0:
                            break;
                        case 3010:
                            break;
                        // 1602 is logged as a cancelled install; any other code is logged by
                        // number.
                        default:
                            {
                                string errStatus = $"升级失败，原因：运行环境.net 安装失败";
                                if (dotnetCode == 1602)
                                {
                                    errStatus += "，安装被取消";
                                }
                                else
                                {
                                    errStatus += "，错误码" + dotnetCode.ToString();
                                }
                                UpdateLog.GetLog().WriteLog(errStatus);
                                return;
                            }

                    }
                    if (dotnetCode == 3010)
                    {
                        isReStart = true;
                        UpdateLog.GetLog().WriteLog(".net安装升级已成功，需要重启后才能正常使用");
                        
                       
                    }
                }
                // The VC runtime step runs only on the PC type.
                if (ConfigHelper.IsPCType())
                {
                    UpdateLog.GetLog().WriteLog("准备检测本机VC运行时是否需要升级");
                    string vcruntimeJsonFile = AppDomain.CurrentDomain.BaseDirectory + "vclastupdatetime.json";
                    if (isUpdateTimeExpire(vcruntimeJsonFile))
                    {
                        vcruntimeCode = RedistHelper.CheckNUpdateVCRedist(progress =>
                        {
                            KillMain(programeName);
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    if (Visibility != System.Windows.Visibility.Visible)
                                    {
                                        Show();
                                        ShowLoad();
                                    }
                                    ShowTip(progress);
                                }
                                catch
                                {

                                }
                            }));
                        });
                        // 0: Success (no errors occurred). 
                        //1602: The user canceled installation.
                        //1638: Another version of this product is already installed.Installation of this version cannot continue.To configure or remove the existing version of this product, use Add/Remove Programs on the Control Panel.
                        //3010: A restart is required to complete the installation.This message indicates success.
                        UpdateLog.GetLog().WriteLog($"CheckNUpdateVCRedist 执行返回{vcruntimeCode}");
                        switch (vcruntimeCode)
                        {
                            case 0:
                                break;
                            case 3010:
                                break;
                            default:
                                {
                                    string errStatus = $"升级失败，原因：VC运行时 安装失败";
                                    if (vcruntimeCode == 1602)
                                    {
                                        errStatus += "，安装被取消";
                                    }
                                    else
                                    {
                                        errStatus += "，错误码" + vcruntimeCode.ToString();
                                    }
                                    UpdateLog.GetLog().WriteLog(errStatus);
                                    return;
                                }
                        }

                        if (vcruntimeCode == 3010)
                        {
                            isReStart = true;
                            UpdateLog.GetLog().WriteLog("VC运行时安装升级已成功，需要重启后才能正常使用");

                        }
                    }

                   
                }
                UpdateLog.GetLog().WriteLog($"运行环境更新完成，isReStart {isReStart}");
                // A reboot follows a 3010 result only on the non-PC type; the PC type only logs
                // it.
                if (isReStart && !ConfigHelper.IsPCType())
                {
                    UpdateLog.GetLog().WriteLog($"运行环境更新成功，准备重启机器");
                    RedistHelper.Restart();
                }
            }
            catch {
            }
            finally
            {
                // A timestamp is written only for a nonzero result. A result of 0 leaves the
                // throttle file unchanged, so that check runs again on the next launch.
                if (dotnetCode != 0)
                {
                    string dotNetJsonFile = AppDomain.CurrentDomain.BaseDirectory + "dnetlastupdatetime.json";
                    JsonHelper.SaveObjectToFile(dotNetJsonFile, DateTime.Now);
                }
                if (vcruntimeCode != 0)
                {
                    string vcruntimeJsonFile = AppDomain.CurrentDomain.BaseDirectory + "vclastupdatetime.json";
                    JsonHelper.SaveObjectToFile(vcruntimeJsonFile, DateTime.Now);
                }
               
                // Hides any window shown by the runtime progress; CheckUpdate shows it again if a
                // program update starts.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        Hide();
                    }
                    catch
                    {

                    }
                }));
            }
           
        }
    }
}
