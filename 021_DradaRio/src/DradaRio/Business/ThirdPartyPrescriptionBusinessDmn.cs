/*
 * Stores a third-party prescription URL and business id in one process-wide object. The object is
 * created under a lock and registered once with GlobalCacheDataMng on the first read of Instance.
 */
using System.Threading;
using SyreTia.DataDefine;
using SyreTia.Log;
using DradaRio.CacheManager;
using LORVETRO.Trade.Interface;

namespace DradaRio.Business
{
    public class ThirdPartyPrescriptionBusinessDmn : IFTClear
    {
        private static ThirdPartyPrescriptionBusinessDmn instance;

        private static object SyncRoot = new object();

        public static ThirdPartyPrescriptionBusinessDmn Instance
        {
            get
            {

                lock (SyncRoot)
                {
                    if (instance == null)
                    {

                        Interlocked.CompareExchange(ref instance, new ThirdPartyPrescriptionBusinessDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// Null until first set; after Clear it holds "" rather than null.
        /// </summary>
        private string _prescriptionUrl;

        public string PrescriptionUrl
        {
            get { return _prescriptionUrl; }
            set { _prescriptionUrl = value; }
        }

        private string _busiId;

        public string BusiId
        {
            get { return _busiId; }
            set { _busiId = value; }
        }

        public void Clear()
        {
            // Clear sets both values to empty strings, while AnyRedrectModeClear leaves them
            // unchanged, so the values survive that reset path.
            this.PrescriptionUrl = "";
            this.BusiId = "";
        }

        public void AnyRedrectModeClear()
        {
        }
    }
}
