/*
 * Starts the application and manages its process-level state. Startup runs in this order: it
 * enforces a single instance with a named mutex, writes the browser emulation value, hooks power
 * events, empties the `TempPres` folder, sets the UI exception handler, initialises the IoC
 * container, logs the version, reads the optional command-line card data, and shows the main
 * window. On resume from sleep it reconnects the HTTP receive service on a background task. The
 * static helpers edit the registry autostart entry and can relaunch the program elevated. The
 * relaunch first releases the mutex so the new process can claim it.
 */
using LORVETRO.APP.IocFactory;
using SyreTia;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.Business;
using LORVETRO.Trade;
using LORVETRO.Trade.ReciveSerImp;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Windows;
using FTForm = System.Windows.Forms;
using log4net;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net.Config;
using LORVETRO.Trade.DravoVel.Entries;
using System.Diagnostics;
using System.Security.Principal;
using System.Security.Cryptography;

namespace JalriNix
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public static ILog OSSLog;
        /// <summary>
        /// Set to true just before this process shuts itself down, both for a duplicate start and
        /// for an elevated relaunch.
        /// </summary>
        public static bool kIgonreShutdown = false;
        /// <summary>
        /// Runs before the first use of `App`, so `OSSLog` is configured from the application
        /// config before any member logs through it.
        /// </summary>
        static App() {
            log4net.Config.XmlConfigurator.Configure();
            OSSLog = log4net.LogManager.GetLogger(typeof(App));

            DispatcherHelper.Initialize();
        }

        /// <summary>
        /// 广告屏幕检查进程
        /// </summary>
        System.Diagnostics.Process autoProcess;
        /// <summary>
        /// Kept in a field so `OnExit` can detach the exact same delegate from the static
        /// `SystemEvents` event.
        /// </summary>
        PowerModeChangedEventHandler pmceh;
        public App()
        {
            try
            {
                // A failure to clear old log files is ignored so it cannot stop construction.
                LogMananger.ClearHistoryLogFile();
            }
            catch { }
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            OSSLog.Debug("程序启动");
            PelveNo.Instance.WriteLog("程序启动", PelveNoTypeEnum.Normal);

            // The duplicate-start check comes before any registry, folder or service work.
            ExitIfRepeatStartOrSetMutex();
            if (kIgonreShutdown)
                return;

            // Writes the browser emulation value for `JalriNix.exe`. The call returns false
            // instead of throwing if the machine key can't be opened or written.
            SetWebBroserVersion(10001);
            pmceh = new PowerModeChangedEventHandler(this.SystemEvents_PowerModeChanged);
            SystemEvents.PowerModeChanged += pmceh;
            string path_ = AppDomain.CurrentDomain.BaseDirectory;
            path_ =  path_+  ("TempPres");
            // Despite its name, `DeleteFolder` empties `TempPres` but keeps the folder itself, and
            // it creates the folder when it is missing.
            DeleteFolder(path_);
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            IocManager.Instance.Init();
            MainWindow winMain;
            try
            {
                string ver__ = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                PelveNo.Instance.WriteLog("版本号：" + ver__, PelveNoTypeEnum.Normal);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("OnStartup", ex, PelveNoTypeEnum.Normal);
            }

            // When the first argument is "CysaVia", arguments 1 and 2 are read as card number and
            // code. That form therefore needs at least three arguments.
            if (e.Args != null && e.Args.Count() > 0)
            {
                string FlagStartVideo = e.Args[0];
                if ("CysaVia" == FlagStartVideo)
                {
                    DravoVelRemoteBusinessDmn.Instance.CardNo = e.Args[1];
                    DravoVelRemoteBusinessDmn.Instance.IcpCode = e.Args[2];
                }
            }
            winMain = ViewIocFactory.GetInstance("MainWindow", false) as MainWindow;
            winMain.Show();
        }

        /// <summary>
        /// A named mutex is system-wide, so a second process that opens "MyJalriNix" gets
        /// `createNew` false.
        /// </summary>
        public static void ExitIfRepeatStartOrSetMutex()
        {
            var mutexName = "MyJalriNix";
            bool createNew;
            System.Threading.Mutex mutex = new System.Threading.Mutex(true, mutexName, out createNew);
            // The mutex is stored even when it already existed. That lets `DisposeMutex` release
            // this process's handle before an elevated relaunch.
            SetMutex(mutex);
            if (!createNew)
            {
                PelveNo.Instance.WriteLog("程序已启动", PelveNoTypeEnum.Normal);
                MessageBox.Show("程序已启动");
                kIgonreShutdown = true;
                System.Windows.Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// Marking the exception handled keeps the dispatcher loop running after any unhandled
        /// UI-thread exception. The full text, including the stack, goes to `OSSLog`.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            OSSLog.Error(e.Exception.ToString());
            e.Handled = true;//处理异常，不让程序挂掉！
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.ToString());
        }
        protected override void OnExit(ExitEventArgs e)
        {
            // `SystemEvents` is static and holds the delegate until it is removed. The handler is
            // detached here on exit.
            if (pmceh != null)
                SystemEvents.PowerModeChanged -= pmceh;
            base.OnExit(e);
            OSSLog.Debug("程序退出");
        }

        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                PelveNo.Instance.WriteLog("PowerModeChanged PowerModes.Suspend, 系统休眠", PelveNoTypeEnum.Normal);
            }
            else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
            {
                PelveNo.Instance.WriteLog("PowerModeChanged PowerModes.Resume, 系统激活", PelveNoTypeEnum.Normal);
                // Runs `ReConnect` on a pool thread so the system event callback returns without
                // waiting for it.
                Task.Factory.StartNew(() => {

                    PelveNo.Instance.WriteLog("HttpWebRevImp ReConnect!", PelveNoTypeEnum.Normal);
                    HttpWebRevImp.Instance.ReConnect();
                });
                
            }
        }
        /// <summary>
        /// 设置开机启动
        /// </summary>
        /// <param name="started"></param>
        /// <param name="exeName"></param>
        /// <returns></returns>
        public static bool SetSelfStarting(bool started, string exeName)
        {
            RegistryKey key = null;
            try
            {
                PelveNo.Instance.WriteLog("设置开机启动配置开始", PelveNoTypeEnum.Normal);
                string exePath = System.Windows.Forms.Application.ExecutablePath;
                key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (key == null)
                {
                    key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                }
                // A missing value comes back as the default -1. Its string "-1" never equals the
                // exe path, so `isExist` is true only when the stored path is exactly this
                // executable.
                var value = key.GetValue(exeName, -1);
                bool isExist = value.ToString().Equals(exePath);
                // Returns early when the entry already matches the request. So only two cases go
                // on: enabling when the entry is absent or differs, and disabling when it is this
                // exe's path.
                if (started && isExist || !started && !isExist)
                {
                    PelveNo.Instance.WriteLog(string.Format("不需要配置是否开机启动，started={0}, isExist={1}", started, isExist), PelveNoTypeEnum.Normal);
                    return true;
                }
                if (!IsAdministrator())
                {   //非管理员权限
                    PelveNo.Instance.WriteLog("不是管理员权限，需要提高权限", PelveNoTypeEnum.Normal);
                    // Releases the mutex first so the elevated copy can create it. If the relaunch
                    // fails, the mutex is claimed again and false is returned. If it succeeds,
                    // this process exits at once.
                    DisposeMutex();
                    if (ReStartWithAdministrator())
                    {
                        kIgonreShutdown = true;
                        Environment.Exit(0);//关闭
                    }
                    else
                    {
                        ExitIfRepeatStartOrSetMutex();
                    }
                    return false;
                }

                // In the enable branch, any existing value (anything but "-1") is removed before
                // the exe path is written. In the disable branch, the value is known to hold this
                // exe's path, so `DeleteValue` has an entry to remove.
                if (started)
                {
                    //设置开机启动，在此之前需要检查注册表是否已经存在该项
                    if (!value.ToString().Equals("-1"))
                    {
                        key.DeleteValue(exeName);
                        PelveNo.Instance.WriteLog("删除已存在的开机启动配置", PelveNoTypeEnum.Normal);
                    }
                    key.SetValue(exeName, exePath);
                    PelveNo.Instance.WriteLog("设置开机启动", PelveNoTypeEnum.Normal);
                }
                else
                {
                    key.DeleteValue(exeName);
                    PelveNo.Instance.WriteLog("取消开机启动", PelveNoTypeEnum.Normal);
                }
                return true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("设置开机启动配置异常", ex, PelveNoTypeEnum.Normal);
                return false;
            }
            finally
            {
                // Closes the key on every path, including the early returns and the exception
                // path.
                key?.Close();
            }
        }

        private static bool IsAdministrator()
        {
            WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(windowsIdentity);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Returns true as soon as the elevated process has been launched. It does not wait for
        /// that process.
        /// </summary>
        private static bool ReStartWithAdministrator()
        {
            try
            {
                PelveNo.Instance.WriteLog("开始以管理员方式启动程序", PelveNoTypeEnum.Normal);
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // The "runas" verb only takes effect through the shell, so `UseShellExecute` must
                // be true.
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = Environment.CurrentDirectory;
                startInfo.FileName = Process.GetCurrentProcess().MainModule.FileName;
                startInfo.Verb = "runas";
                System.Diagnostics.Process.Start(startInfo);
                return true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("设置管理员方式启动程序报错", ex, PelveNoTypeEnum.Normal);
            }
            return false;
        }

        public static bool SetWebBroserVersion(uint uVersion)
        {
            try
            {
                // Opens a machine-wide key for writing, which usually needs administrator rights.
                // Any failure is logged and turned into a false result.
                RegistryKey FeatureControl = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", true);
                object objValue = FeatureControl.GetValue("JalriNix.exe");
                // Writes only when the value is missing or differs. Repeat starts with the same
                // version leave the registry unchanged.
                if (objValue == null)
                    FeatureControl.SetValue("JalriNix.exe", (UInt32)uVersion, RegistryValueKind.DWord);
                else
                if (Convert.ToUInt32(objValue) != uVersion)
                    FeatureControl.SetValue("JalriNix.exe", (UInt32)uVersion, RegistryValueKind.DWord);
                return true;
            }
            catch (Exception ex)
            {
                OSSLog.Info(ex.Message);
                return false;
            }
        }
        public static void DeleteFolder(string dir)
        {
            try
            {
                // A missing folder is created and nothing else is done, so callers always end with
                // an existing, empty folder.
                if (!System.IO.Directory.Exists(dir))
                {
                    System.IO.Directory.CreateDirectory(dir);
                    return;
                }
                foreach (string d in System.IO.Directory.GetFileSystemEntries(dir))
                {
                    if (System.IO.File.Exists(d))
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(d);
                        // Read-only files are reset to normal attributes first, since
                        // `File.Delete` refuses read-only files.
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            fi.Attributes = System.IO.FileAttributes.Normal;
                        System.IO.File.Delete(d);
                    }
                    else
                    {
                        System.IO.DirectoryInfo d1 = new System.IO.DirectoryInfo(d);
                        // Recurses only when the subfolder directly holds files, then deletes the
                        // subfolder. Any exception stops the whole pass and is only logged.
                        if (d1.GetFiles().Length != 0)
                        {
                            DeleteFolder(d1.FullName);////递归删除子文件夹
                        }
                        System.IO.Directory.Delete(d);
                    }
                }
            }
            catch (Exception ex)
            {
                OSSLog.Info(ex.ToString());
            }

        }

        public void GetUserInfo(WebServiceToRemoteParam req, ref WebServiceToRemoteRsp rsp)
        {
            try
            {
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog(e.StackTrace, PelveNoTypeEnum.Normal);
                throw e;
            }
        }
        static Mutex mutex;
        /// <summary>
        /// Holds the process's single-instance mutex for `DisposeMutex`. A later call replaces the
        /// stored reference.
        /// </summary>
        public static void SetMutex(Mutex m)
        {
            mutex = m;
        }
        /// <summary>
        /// Disposes the stored handle and clears the field, so a repeat call does nothing.
        /// </summary>
        public static void DisposeMutex()
        {
            if (mutex != null) mutex.Dispose();
            mutex = null;
        }
    }
}
