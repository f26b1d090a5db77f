/*
 * Holds each module's instance configuration and turns a module and instance name pair into an
 * object. IocManager registers one dictionary per module through AddInstanceInfoDic. Callers such
 * as TradeIocFactory and ViewIocFactory then resolve entries through GetInstance, which passes the
 * configured class, file and assembly names to InstanceFactory.
 */
using System.Collections.Generic;
using System.Threading;
using SyreTia.Utility;
using SyreTia.Reflex;
using SyreTia.Log;
using SyreTia.DataDefine;

namespace LORVETRO.APP.IocFactory
{
    /// <summary>
    /// 工厂主类
    /// 负责保存工厂的配置和类的生成
    /// </summary>
    public class BuildFactory
    {
        #region 单例定义

        private BuildFactory()
        {
            
        }

        private static BuildFactory _Instance = null;
        public static BuildFactory Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // If two threads race here, both may build an object, but CompareExchange
                    // stores only the first, so every caller gets the same instance.
                    Interlocked.CompareExchange(ref _Instance, new BuildFactory(), null);
                }
                return _Instance;
            }
        }

        #endregion

        #region 变量定义
        /// <summary>
        /// Outer key is the module name; inner key is the instance name from each XML node.
        /// </summary>
        private Dictionary<string, Dictionary<string, InstanceInfo>> instanceInfoDic = new Dictionary<string, Dictionary<string, InstanceInfo>>();

        /// <summary>
        /// 添加配置到产生工厂类
        /// </summary>
        /// <param name="strName">模块名字</param>
        /// <param name="dic">模块配置</param>
        internal void AddInstanceInfoDic(string strName, Dictionary<string, InstanceInfo> dic)
        {
            // The first dictionary registered under a name wins; a later one with the same module
            // name is silently ignored.
            if (!instanceInfoDic.ContainsKey(strName))
            {
                instanceInfoDic.Add(strName, dic);
            }
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="moduleName">模块名称 如trade</param>
        /// <param name="instanceName">实例名称 如tradeService</param>
        /// <param name="isNew">是否创建新的出来 默认是引用共用的</param>
        /// <returns></returns>
        public object GetInstance(string moduleName, string instanceName, bool isNew = false)
        {
            Dictionary<string, InstanceInfo> dicTem = null;
            InstanceInfo tem = null;
            // A missing module, a missing instance or a null entry falls through to return null
            // rather than throwing.
            if (instanceInfoDic.TryGetValue(moduleName, out dicTem))
            {
                if (dicTem.TryGetValue(instanceName, out tem))
                {
                    if (tem != null)
                    {
                        object obj = InstanceFactory.Instance.CreateInstance(tem.ClassFullName, tem.FileName, tem.AssembleName, isNew);
                        IFTInstance instanceObj = obj as IFTInstance;
                        if (instanceObj != null)
                        {
                            // The name is filled only when empty, so a name the object already
                            // carries is kept.
                            if (string.IsNullOrEmpty(instanceObj.FTInstanceName))
                                instanceObj.FTInstanceName = instanceName;
                        }
                        return obj;
                    }
                }
            }
            return null;
        }
        #endregion
    }
}
