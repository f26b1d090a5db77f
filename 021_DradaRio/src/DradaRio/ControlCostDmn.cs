/*
 * A singleton that holds the current cost-control type and a cached insurance cost result. The
 * first access registers it with GlobalCacheDataMng, so that the global clear routines reach it
 * through IFTClear. When doctors are refreshed, it asks StoreInfoDmn for store cost info only
 * under cost-control type 1.
 */
using System;
using SyreTia.DataDefine;
using DradaRio.CacheManager;
using DradaRio.Store;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;

namespace DradaRio
{
    public class ControlCostDmn : IFTClear
    {
        static object SyncRoot = new object();
        private static ControlCostDmn instance;
        public static ControlCostDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new ControlCostDmn(),
                                                                     null);
                        // Runs once, inside the creation branch, so the cache manager receives
                        // this object a single time.
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 业务费控类型
        /// </summary>
        public int BusinessControlCostType
        {
            set;
            get;
        }

        public DateTime lastGetYiBaoCostInfoTime { set; get; }
        public ERPResult<Object> YiBaoCostInfo { set; get; }
         
        public void GetCostInfoOnRefreshDoctors()
        {
            // Both conditions must hold. Type 0, which is what the clear methods reset to, skips
            // the fetch.
            if (Instance.BusinessControlCostType == 1 && StoreInfoDmn.Instance.isERPOnlyUseChainDoctor)
            {
                StoreInfoDmn.Instance.GetStoreCostInfo();
            }
        }

        /// <summary>
        /// Resets the type and cached result. lastGetYiBaoCostInfoTime is kept.
        /// </summary>
        public void AnyRedrectModeClear()
        {
            BusinessControlCostType = 0;
            YiBaoCostInfo = null;
        }

        /// <summary>
        /// Full clear and mode clear do the same thing here.
        /// </summary>
        public void Clear()
        {
            AnyRedrectModeClear();
        }
    }
}
