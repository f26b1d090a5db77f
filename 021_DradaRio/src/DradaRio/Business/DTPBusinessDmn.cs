/*
 * Keeps one shared DTP business object holding the selected drug detail, a drug list and a
 * delivery mode for the current flow. The instance is created lazily under a lock and registered
 * with GlobalCacheDataMng. Its Clear resets only TheDrugDetail, leaving DrugDetails and
 * DeliveryType as they were.
 */
using SyreTia.DataDefine;
using SyreTia.Log;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using DradaRio.CacheManager;
using System;
using System.Collections.Generic;

namespace DradaRio.Business
{
    /// <summary>
    /// DTP 业务领域
    /// </summary>
    public class DTPBusinessDmn:IFTClear
    {
        #region 单例
        static DTPBusinessDmn instance = null;
        private static readonly object SyncRoot = new Object();
        /// <summary>
        /// 据点药店业务领域单例访问接口
        /// </summary>
        public static DTPBusinessDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        // The null check runs inside the lock, so only one instance is created and
                        // registered; the compare-exchange then just assigns it.
                        System.Threading.Interlocked.CompareExchange(ref instance, new DTPBusinessDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);//加入到全局数据缓存清除列表中
                    }
                }

                return instance;
            }
        }
        #endregion

        public DrugDetail TheDrugDetail { get; set; }

        public List<DrugDetail> DrugDetails { get; set; }

        public DeliveryMode DeliveryType { get; set; }

        /// <summary>
        /// 清除本次流程缓存数据
        /// </summary>
        public void Clear()
        {
            // DrugDetails and DeliveryType survive this call and keep their last values.
            this.TheDrugDetail = null;
        }

        /// <summary>
        /// 任何跳转的情况下，都需要重置的数据方法
        /// </summary>
        public void AnyRedrectModeClear()
        {
        }
    }

   
}
