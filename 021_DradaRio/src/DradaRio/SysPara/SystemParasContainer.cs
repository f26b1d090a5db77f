/*
 * Holds the integer value of each system parameter by name in a locked singleton dictionary, plus
 * the main window size. AddSysPara inserts or overwrites a value and the indexer reads it back.
 * The indexer applies fixed rules for a few keys and defaults every other missing key to 0.
 */
using System.Collections.Generic;

namespace DradaRio.SysPara
{
    /// <summary>
    /// 系统参数容器
    /// </summary>
    public class SystemParasContainer
    {
        /// <summary>
        /// 私有成员变量
        /// </summary>
        private static SystemParasContainer instance = null;

        private static object SyncRoot = new object();

        /// <summary>
        /// 单例获取句柄
        /// </summary>
        public static SystemParasContainer Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new SystemParasContainer(), null);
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
        private Dictionary<string, int> sysParaDic = new Dictionary<string, int>();

        /// <summary>
        /// 重载索引
        /// </summary>
        /// <param name="key">参数说明</param>
        /// <returns>功能项</returns>
        public int this[string key]
        {
            get
            {
                lock (lockObj)
                {
                    if (sysParaDic.ContainsKey(key))
                    {
                        // The quick-prescription value is masked: if KQuickPrescriptionEnable and
                        // KAutoVideoConsultEnable are both stored as 1, the read gives 0. This
                        // rule applies only when KQuickPrescriptionEnable itself has been added.
                        if (key == "KQuickPrescriptionEnable" &&
                                sysParaDic.ContainsKey("KAutoVideoConsultEnable") &&
                                sysParaDic["KAutoVideoConsultEnable"] == 1)
                        {
                            return 0;
                        }

                        return sysParaDic[key];
                    }

                    // These two keys read as 1 when never added, so their features count as on
                    // until a value arrives. Any other missing key reads as 0.
                    if (key == "KTJZYDoctorEnable" || key == "kFamousDoctor")
                    {
                        return 1;
                    }

                    return 0;
                }
            }
        }

        /// <summary>
        /// 增加系统参数
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddSysPara(string key, int value)
        {
            lock (lockObj)
            {
                // Adding an existing key replaces its value rather than throwing.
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
        /// 主窗口的宽
        /// </summary>
        public double MainWindowWidth { get; set; }

        /// <summary>
        /// 主窗口的高
        /// </summary>
        public double MainWindowHeight { get; set; }
    }
}
