/*
 * Holds a single shared QR code address in one lazily created instance, which registers itself
 * with the global cache manager the first time it is read. Both clearing methods are empty, so
 * clearing through them leaves the stored address as it was.
 */
using SyreTia.DataDefine;
using DradaRio.CacheManager;
using System;

namespace DradaRio.Business
{
    public class CalreTorGuoBinBusinessDmn: IFTClear
    {
        /// <summary>
        /// 单例实例变量
        /// </summary>
        private static CalreTorGuoBinBusinessDmn instance;

        /// <summary>
        /// 线程锁（确保线程安全用）
        /// </summary>
        private static object SyncRoot = new Object();

        public CalreTorGuoBinBusinessDmn()
        {

        }

        /// <summary>
        /// 获取AiKangGuoBinBusinessDmn单例（线程安全的单例）
        /// </summary>
        public static CalreTorGuoBinBusinessDmn Instance
        {
            get
            {
                // The null check and the creation both sit inside the lock, so two threads reading
                // Instance at the same moment cannot each build and register their own object.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new CalreTorGuoBinBusinessDmn();
                        // Registration runs only on first creation, so the cache manager is handed
                        // this one object and never a second copy.
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 二维码地址
        /// </summary>
        private string qrcodeUrl;

        /// <summary>
        /// 获取或设置二维码地址
        /// </summary>
        public string QrcodeUrl
        {
            get { return qrcodeUrl; }
            set
            {
                qrcodeUrl = value;
            }
        }

        public void Clear()
        {
        }
        public void AnyRedrectModeClear()
        {
        }
    }
}
