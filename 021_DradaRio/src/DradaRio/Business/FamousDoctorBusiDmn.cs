/*
 * Keeps one shared object for the famous-doctor flow that holds the ID of the pickup ticket the
 * patient has already received. The singleton is built lazily under a lock and registered with
 * GlobalCacheDataMng on creation. Clear sets the ticket ID back to 0, while AnyRedrectModeClear
 * leaves it untouched.
 */
using SyreTia.DataDefine;
using SyreTia.Log;
using DradaRio.CacheManager;
using System;

namespace DradaRio.Business
{
    /// <summary>
    /// 名医就诊业务领域模型
    /// </summary>
    public class FamousDoctorBusiDmn:IFTClear
    {
        #region 单例
        static FamousDoctorBusiDmn instance = null;
        private static readonly object SyncRoot = new Object();
        /// <summary>
        /// 名医就诊业务领域单例访问接口
        /// </summary>
        public static FamousDoctorBusiDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new FamousDoctorBusiDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);//加入到全局数据缓存清除列表中
                    }
                }

                return instance;
            }
        }
        #endregion

        /// <summary>
        /// 1.57版本需求 名医- 患者已经领取的取药凭证
        /// </summary>
        private long _ticketID;
        public long TicketID 
        {
            get
            {
                return this._ticketID;
            }
            set
            {
                this._ticketID = value;
            }
        }

        #region IFTClear成员

        public void Clear()
        {
            // Resets to 0, the same value a new instance starts with; redirects alone do not reset
            // it, because AnyRedrectModeClear is empty.
            _ticketID = 0;
            
        }

        public void AnyRedrectModeClear()
        {

        }
        #endregion
    }
}
