/*
 * Holds a store-scoped request and two store data shapes. GetByStoreIdReq adds a store id to the
 * token that TokenIdParam reads from the request cache when the object is built. DrugStore and
 * StoreSupportCfg are plain data contracts. Every member of both carries DataMember, so each one
 * is written and read under its own property name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class GetByStoreIdReq : TokenIdParam
    {
        [DataMember]
        public long storeId { get; set; }
    }

    [DataContract]
    public class DrugStore
    {
        [DataMember]
        public string account { get; set; }
        [DataMember]
        public long busiCount { get; set; }
        [DataMember]
        public long chainId { get; set; }
        [DataMember]
        public string chainName { get; set; }
        [DataMember]
        public string cnName { get; set; }
        [DataMember]
        public string fullname { get; set; }
        [DataMember]
        public long page { get; set; }
        [DataMember]
        public string password { get; set; }
        [DataMember]
        public long rows { get; set; }
        [DataMember]
        public long serviceTimes { get; set; }
        [DataMember]
        public long status { get; set; }
        [DataMember]
        public long storeid { get; set; }
        [DataMember]
        public string tokenId { get; set; }
        [DataMember]
        public long type { get; set; }
        [DataMember]
        public long userId { get; set; }
        [DataMember]
        public long userStatus { get; set; }

        [DataMember]
        public string tel { get; set; }

        [DataMember]
        public string phone { get; set; }

        [DataMember]
        public string addr { get; set; }

        /// <summary>
        /// Per-store settings as KeyValue entries, each holding an int value, a string value, or
        /// both.
        /// </summary>
        [DataMember]
        public List<KeyValue> configInfo { get; set; }

        [DataMember]
        public string regionId { get; set; }

        /// <summary>
        /// Declared int, while the other numeric values in this class are long.
        /// </summary>
        [DataMember]
        public int psychiatry { get; set; }
    }


    [DataContract]
    public class StoreSupportCfg
    {
        /// <summary>
        /// Has no initializer, so it stays null unless the caller assigns a list.
        /// </summary>
        [DataMember]
        public List<string> codeList { get; set; }

        [DataMember]
        public long virtualChainId { get; set; }
        [DataMember]
        public long virtualMedicalInsuranceChainId { get; set; }
    }
}
