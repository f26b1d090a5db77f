/*
 * A singleton that holds the ids of the current medical-insurance flow: the execution id, the
 * prescription flow id and the card number. The first access registers it with GlobalCacheDataMng
 * so the global clear can reset it. MedicalInsuranceBusinessData is a separate data-contract type
 * that carries the same ids plus store, chain and phone for serialization.
 */
using DradaRio.CacheManager;
using SyreTia.DataDefine;
using System.Runtime.Serialization;
using SyreTia.Utility;
using SyreTia.Log;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;

namespace DradaRio
{
    /// <summary>
    /// 医保相关的  
    /// </summary>
    public class MedicalInsuranceBusinessDmn : IFTClear
    {
        static object SyncRoot = new object();
        private static MedicalInsuranceBusinessDmn instance;
        public static MedicalInsuranceBusinessDmn Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange(ref instance, new MedicalInsuranceBusinessDmn(),
                                                                     null);
                        // Registration happens once, inside the creation branch.
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// 医保执行id
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 医院处方ID
        /// </summary>
        public string flowId { get; set; }

        /// <summary>
        /// 医保卡号
        /// </summary>
        public string ybId { get; set; }

        /// <summary>
        /// A full clear nulls all three ids. The mode clear below leaves them as they are.
        /// </summary>
        public void Clear()
        {
            id = null;
            flowId = null;
            ybId = null;
        }
        public void AnyRedrectModeClear()
        {
            
        }
    }

    /// <summary>
    /// With DataContract, only members marked DataMember are serialized, under their property names
    /// unchanged.
    /// </summary>
    [DataContractAttribute]
    public class MedicalInsuranceBusinessData
    {
        [DataMemberAttribute]
        public string id { get; set; }

        [DataMemberAttribute]
        public string storeId { get; set; }

        [DataMemberAttribute]
        public string chainId { get; set; }

        [DataMemberAttribute]
        public string flowId { get; set; }

        [DataMemberAttribute]
        public string phone { get; set; }

        [DataMemberAttribute]
        public string ybId { get; set; }
    }
}
