/*
 * Drives startup loading of the IoC configuration. Init reads the main XML file under the
 * application's Config\Ioc folder, which lists modules. Each module's own XML file is then read
 * into InstanceInfo entries and registered with BuildFactory, and any entry marked for startup is
 * created at once. ReadIocFactoryCfg must run before ReadIocModuleCfg, because it sets the shared
 * path fields the latter builds on. Init also strips WPF tablet devices through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreTia.Utility;
using System.Xml.Linq;
using SyreTia.Reflex;
using System.Threading;
using System.Reflection;
using System.Windows.Input;
using SyreTia.Log;

namespace LORVETRO.APP.IocFactory
{
    /// <summary>
    /// ioc工厂
    /// 主要负责构造一个ioc工作的初始化操作
    /// </summary>
    public class IocManager
    {
        #region 变量

        /// <summary>
        /// ioc主工厂配置文件
        /// </summary>
        private string strIocFactoryFileName = "IocFactoryCfg.xml";
        /// <summary>
        /// ioc主工厂的配置文件夹
        /// </summary>
        private string strModulePath = "";
        /// <summary>
        /// Appended to the application base directory to form strFullIocFactoryPath.
        /// </summary>
        private string strIocFactoryPath = @"Config\Ioc\";
        private string strFullIocFactoryPath = "";

        #endregion

        #region 单例定义

        private IocManager()
        {
        }

        private static IocManager _Instance = null;

        /// <summary>
        /// 单例
        /// </summary>
        public static IocManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    Interlocked.CompareExchange(ref _Instance, new IocManager(), null);
                }
                return _Instance;
            }
        }

        #endregion

        #region 加载过程

        /// <summary>
        /// 加载整个工厂
        /// </summary>
        public void Init()
        {
            PelveNo.Instance.WriteLog("IocManager int begin!");
            try
            {
                ReadIocFactoryCfg();
            }
            catch (Exception exp)
            {
                PelveNo.Instance.WriteLog(this.GetType().FullName + " error: " + exp.ToString());
                // Configuration errors are logged and rethrown, while tablet errors below are only
                // logged, so a broken configuration stops Init but a failed tablet step does not.
                throw;
            }
            try
            {
                DisableWPFTabletSupport();
            }
            catch (Exception exp)
            {
                PelveNo.Instance.WriteLog(this.GetType().FullName + " DisableWPFTabletSupport error: " + exp.ToString());
            }
        }

        /// <summary>
        /// 这个方法 禁用 tablet 条码输入
        /// </summary>
        public static void DisableWPFTabletSupport()
        {
            // Get a collection of the tablet devices for this window.  
            TabletDeviceCollection devices = Tablet.TabletDevices;
            PelveNo.Instance.WriteLog(string.Format("DisableWPFTabletSupport Count = {0}", devices.Count));
            if (devices.Count > 0)
            {
                // Get the Type of InputManager.  
                Type inputManagerType = typeof(InputManager);  // Call the StylusLogic property on the InputManager.Current instance.  

                // Reads the non-public StylusLogic property of the current InputManager through
                // reflection; the removal below runs only when it is non-null. If these internal
                // members are absent, reflection throws and Init logs the error.
                object stylusLogic = inputManagerType.InvokeMember(
                    "StylusLogic",
                    BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic,
                    null, InputManager.Current, null);
                if (stylusLogic != null)
                {
                    //  Get the type of the tablet device collection.
                    Type stylusLogicType = devices.GetType();

                    // Loop until there are no more devices to remove.  
                    int count = devices.Count + 1;
                    // Each pass calls the non-public HandleTabletRemoved on the collection's
                    // runtime type with index 0, removing the first device, until the collection
                    // is empty.
                    while (devices.Count > 0)
                    {
                        // Remove the first tablet device in the devices collection.  
                        stylusLogicType.InvokeMember(
                            "HandleTabletRemoved",
                            BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance,
                            null, devices, new object[] { (uint)0 });
                        PelveNo.Instance.WriteLog(string.Format("HandleTabletRemoved count = {0}", count));
                        count--;
                        if (devices.Count != count)
                        {
                            PelveNo.Instance.WriteLog("Unable to remove real-time stylus support.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 读工厂的配置
        /// </summary>
        private void ReadIocFactoryCfg()
        {
            string strPath = AppDirectory.GetBaseDir(true);
            strFullIocFactoryPath = strPath + strIocFactoryPath;
            strPath = strFullIocFactoryPath + strIocFactoryFileName;
            XElement xEle = XmlDeal.GetXElement(XmlDeal.GetXDocument(strPath), "IocFactory");
            // A missing moduleFilePath attribute makes the .Value read throw a
            // NullReferenceException, which Init logs and rethrows.
            strModulePath = xEle.Attribute("moduleFilePath").Value;
            // Every child element of the root, whatever its name, becomes one ModuleInfo and is
            // loaded in document order.
            foreach (XElement temEle in xEle.Elements())
            {
                ModuleInfo tem = new ModuleInfo();
                InstanceAnalyze.Instance.SetXmlInstance(temEle, tem);
                ReadIocModuleCfg(tem);
            }
        }

        /// <summary>
        /// 读每个功能模块的配置
        /// </summary>
        /// <param name="moduleInfo"></param>
        private void ReadIocModuleCfg(ModuleInfo moduleInfo)
        {
            // For example, with moduleFilePath "Modules" and a ConfigName of "Trade.xml", this
            // resolves to the base directory followed by Config\Ioc\Modules\Trade.xml.
            string strPath = strFullIocFactoryPath + strModulePath + @"\" + moduleInfo.ConfigName;
            XElement xEle = XmlDeal.GetXElement(XmlDeal.GetXDocument(strPath), "IocNodes");
            Dictionary<string, InstanceInfo> dic = new Dictionary<string, InstanceInfo>();
            foreach (XElement temEle in xEle.Elements())
            {
                InstanceInfo tem = new InstanceInfo();
                InstanceAnalyze.Instance.SetXmlInstance(temEle, tem);
                // Dictionary.Add throws on a duplicate or null InstanceName, which aborts the
                // whole load through Init's rethrow.
                dic.Add(tem.InstanceName, tem);
            }
            // Registration happens before the eager creation below, so this module's entries are
            // already visible in BuildFactory while startup objects are being created.
            BuildFactory.Instance.AddInstanceInfoDic(moduleInfo.ModuleName, dic);
            PelveNo.Instance.WriteLog(string.Format("IocManager readModule: {0} complete!", moduleInfo.ModuleName));

            foreach (KeyValuePair<string, InstanceInfo> a in dic)
            {
                InstanceInfo ins = a.Value;
                if (ins.StartInit == "true")
                {
                    // Created with isNew set to true; the returned object is not kept here.
                    InstanceFactory.Instance.CreateInstance(ins.ClassFullName, ins.FileName, ins.AssembleName, true);
                    PelveNo.Instance.WriteLog(string.Format("IocManager Instance: {0} init complete, classname is {1}!", ins.InstanceName, ins.ClassFullName));
                }
            }
        }

        #endregion
    }
}
