/*
 * Keeps a prescription type code and a CA type string in one process-wide object. The object is
 * created under a lock and registered with GlobalCacheDataMng on the first read of Instance. Both
 * clear paths set the two strings back to null.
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
    public class JiangSuMiAuditPrescriptionBusinessDmn : IFTClear
    {
        private static JiangSuMiAuditPrescriptionBusinessDmn instance;

        private static object SyncRoot = new object();

        public static JiangSuMiAuditPrescriptionBusinessDmn Instance
        {
            get
            {

                lock (SyncRoot)
                {
                    if (instance == null)
                    {

                        Interlocked.CompareExchange(ref instance, new JiangSuMiAuditPrescriptionBusinessDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }

                return instance;
            }
        }
        public string presTypeCode { get; set; }
        public string mCAType { get; set; }
        public void Clear()
        {
            AnyRedrectModeClear();
        }

        public void AnyRedrectModeClear()
        {
            // Null, not an empty string, is the reset value, so readers must handle null after a
            // clear.
            this.presTypeCode = null;
            this.mCAType = null;
        }
    }
}
