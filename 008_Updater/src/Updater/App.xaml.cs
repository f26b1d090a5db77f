/*
 * Starts the updater by logging the start and the running assembly's version. It then reads up to
 * four positional command-line arguments and opens MainWindow with them. Any failure while reading
 * the arguments or building the window is logged, and the application shuts down.
 */
using System;
using System.Windows;
using System.Reflection;

namespace Updater
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 启动参数
        /// [0]:程序接口地址
        /// [1]:程序类型
        /// [2]:门店编号
        /// [3]:医生账号
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                UpdateLog.GetLog().WriteLog("启动升级程序 ");
                //新增-输出版本号
                try {
                    UpdateLog.GetLog().WriteLog("版本号：" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
                } catch(Exception errW) {
                    UpdateLog.GetLog().WriteLog("获取程序版本号异常：", errW);
                }
                string url = string.Empty;
                string type = string.Empty;
                long storeId = 0;
                string doctAcct = "";
                // With fewer than two arguments, url and type both stay empty.
                if (e.Args.Length >= 2)
                {
                    url = e.Args[0];
                    type = e.Args[1];
                }
                if (e.Args.Length >= 3)
                {
                    var storeIdArg = e.Args[2];
                    // An empty store argument keeps 0; a non-numeric one throws and ends startup
                    // through the catch.
                    if (!string.IsNullOrEmpty(storeIdArg))
                    {
                        storeId = Convert.ToInt64(storeIdArg);
                    }
                }
                if (e.Args.Length >= 4)
                {
                    doctAcct = e.Args[3];
                }
                MainWindow mainWindow = new MainWindow(url, type, storeId, doctAcct);
                mainWindow.Show();
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog("升级程序 启动异常。", ex);
                Shutdown();
            }
        }
    }
}
