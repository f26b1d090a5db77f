/*
 * Keeps each configured system parameter, its value conditions and the function items those
 * conditions enable in a process-wide singleton, and answers feature-switch questions from them.
 * The static constructor runs ReadSysParaConfig, which calls back into Instance to register
 * entries through AddSysPara and items through AddFunItem. Each SysParaEntry then reads its
 * current integer value from SystemParasContainer, and an entry counts as valid when any
 * condition's ifValue equals that value as a string.
 */
using SyreTia.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DradaRio.SysPara
{
    /// <summary>
    /// 参数值对应功能UI的容器
    /// </summary>
    public class ParasConditionContainer
    {
        private static ParasConditionContainer instance = null;
        private static object SyncRoot = new object();

        /// <summary>
        /// Static field initializers run before this body, so SyncRoot already exists when the
        /// reader re-enters Instance during loading. Conditions are matched against
        /// SystemParasContainer values at load time, so that container should be filled before this
        /// type is first touched.
        /// </summary>
        static ParasConditionContainer()
        {
            ReadSysParaConfig readCfg = new ReadSysParaConfig();
            readCfg.ReadCfgCfg();
        }

        /// <summary>
        /// 单例获取句柄
        /// </summary>
        public static ParasConditionContainer Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // Inside the lock the compare-exchange only ever sees null, so it acts as
                        // a plain assignment of the single instance.
                        Interlocked.CompareExchange(ref instance, new ParasConditionContainer(), null);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 句柄对应关系
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// 参数和按钮的映射
        /// </summary>
        private Dictionary<string, SysParaEntry> sysParaDic = new Dictionary<string, SysParaEntry>();

        /// <summary>
        /// 重载索引
        /// </summary>
        /// <param name="key">参数说明</param>
        /// <returns>功能项</returns>
        public SysParaEntry this[string key]
        {
            get
            {
                lock (lockObj)
                {
                    // Unknown keys give null rather than throwing, so callers must check the
                    // result before reading its members.
                    if (sysParaDic.ContainsKey(key))
                    {
                        return sysParaDic[key];
                    }

                    return null;
                }
            }
        }

        /// <summary>
        /// 增加系统参数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddSysPara(string key, SysParaEntry value)
        {
            lock (lockObj)
            {
                // A repeated key replaces the earlier entry, so the last para element with a given
                // name wins.
                if (!sysParaDic.ContainsKey(key))
                {
                    sysParaDic.Add(key, value);
                }
                else
                {
                    sysParaDic[key] = value;
                }
            }
        }

        /// <summary>
        /// 是否更换用手机号登录的模式
        /// </summary>
        public bool IsNewUserLoginMode
        {
            get
            {
                // Both switches must be configured. After that, either one matching its current
                // value is enough to turn the phone or WeChat login mode on.
                if (this["PhoneNoInputToDoctorEnable"] == null || this["WeChatScavengToDoctorEnable"] == null)
                {
                    return false;
                }

                if (this["PhoneNoInputToDoctorEnable"].IsSysParaValid || this["WeChatScavengToDoctorEnable"].IsSysParaValid)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 功能项的集合
        /// </summary>
        private List<FunItem> _functionItems = new List<FunItem>();
        /// <summary>
        /// 功能项的集合
        /// </summary>
        public List<FunItem> FunctionItems
        {
            get
            {
                return this._functionItems;
            }
        }

        /// <summary>
        /// 增加新操作项
        /// </summary>
        /// <param name="item">功能项</param>
        public void AddFunItem(FunItem item)
        {
            lock (lockObj)
            {
                // FunItem does not override Equals, so this check compares references and only
                // skips the very same object. Two items with identical settings are both kept.
                if (!_functionItems.Contains(item))
                {
                    _functionItems.Add(item);
                }
            }
        }

        /// <summary>
        /// 是否为太极医保业务
        /// </summary>
        public bool IsBrameDexBusiness
        {
            get
            {
                try
                {
                    SysParaEntry temEntry = Instance["KTJZYDoctorEnable"];
                    // Only the first condition is checked. For example, if its ifValue is "1" and
                    // the parameter's value is 1, the result is true.
                    if (temEntry?.paraConditions != null && temEntry.paraConditions.Count > 0)
                    {
                        var videoParaCondition = temEntry.paraConditions[0];

                        if (videoParaCondition?.ifValue != null)
                        {
                            if (videoParaCondition?.ifValue == temEntry.ParaValue.ToString())
                            {
                                return true;
                            }
                        }
                    }

                    return false;
                }
                catch (Exception ex)
                {
                    PelveNo.Instance.WriteLog("ParasConditionContainer IsBrameDexBusiness", ex);
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// 系统参数实例
    /// </summary>
    public class SysParaEntry
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 参数值
        /// </summary>
        public int ParaValue
        {
            get
            {
                // Read live on each access, so this follows later changes in SystemParasContainer,
                // while the items under each condition were chosen once at load time.
                return SystemParasContainer.Instance[this.Name];
            }
        }

        /// <summary>
        /// 是否系统参数有效
        /// </summary>
        public bool IsSysParaValid
        {
            get
            {
                var itm = from para in paraConditions
                          where string.Equals(para.ifValue, this.ParaValue.ToString())
                          select para;

                // An empty condition list gives false.
                if (itm.Count() > 0)
                {
                    return true;
                }

                return false;
            }

        }

        /// <summary>
        /// 参数情况
        /// </summary>
        public List<ParaCondition> paraConditions = new List<ParaCondition>();
    }

    /// <summary>
    /// 参数条件
    /// </summary>
    public class ParaCondition
    {
        /// <summary>
        /// 参数顾虑对应的值
        /// </summary>
        public string ifValue { get; set; }

        /// <summary>
        /// 类型，页面的构造类
        /// </summary>
        public object ParaCfgObj;

        /// <summary>
        /// 对应的函数项
        /// </summary>
        public List<object> Items;
    }
}
