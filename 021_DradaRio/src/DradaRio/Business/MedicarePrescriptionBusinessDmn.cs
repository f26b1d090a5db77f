/*
 * Holds one JiangSuMedicalInsuranceData of JiangSuMedicalInsuranceDrug items in a public field of
 * a process-wide object. The object is built under a lock on the first read of Instance and
 * registered once with GlobalCacheDataMng. Clear and AnyRedrectModeClear both set the data to
 * null.
 */
using System.Threading;
using SyreTia.DataDefine;
using SyreTia.Log;
using DradaRio.CacheManager;
using DradaRio.User;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.Trade.Interface;

namespace DradaRio.Business
{
    public class MedicarePrescriptionBusinessDmn : IFTClear
    {
        private static MedicarePrescriptionBusinessDmn instance;

        private static object SyncRoot = new object();

        /// <summary>
        /// A public field, not a property; null until assigned and again after either clear.
        /// </summary>
        public JiangSuMedicalInsuranceData<JiangSuMedicalInsuranceDrug> data;

        public static MedicarePrescriptionBusinessDmn Instance
        {
            get
            {

                lock (SyncRoot)
                {
                    if (instance == null)
                    {

                        Interlocked.CompareExchange(ref instance, new MedicarePrescriptionBusinessDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }

                return instance;
            }
        }
        public void Clear()
        {
            AnyRedrectModeClear();
        }

        public void AnyRedrectModeClear()
        {
            this.data = null;
        }
    }
}
