/*
 * Keeps the current session's Chinese-prescription drug data in one shared object. Instance
 * creates it once under a lock and registers it with GlobalCacheDataMng. Clear drops the stored
 * data by setting ChinesePresDrugs to null.
 */
using SyreTia.DataDefine;
using GalaSoft.MvvmLight;
using System;
using System.Threading;

namespace DradaRio.Drug
{
    public class DrugDmn : ObservableObject,IFTClear
    {
        private static DrugDmn instance;
        private static object SyncRoot = new Object();
        public static DrugDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange<DrugDmn>(ref instance, new DrugDmn(), null);
                        DradaRio.CacheManager.GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }
        private WxChinesePresDrugs chinesePresDrugs;
        /// <summary>
        /// This setter raises no change notification even though the class derives from
        /// ObservableObject, so bindings are not told when the value changes.
        /// </summary>
        public WxChinesePresDrugs ChinesePresDrugs { get { return chinesePresDrugs; } set { chinesePresDrugs = value; } }
        public DrugDmn()
        {
        }
        public void Clear()
        {
            AnyRedrectModeClear();
        }

        public void AnyRedrectModeClear()
        {
            ChinesePresDrugs = null;
        }
    }

}
