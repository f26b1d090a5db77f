/*
 * Response data contract pairing a ret code string with a list of DrugInfo records, each of which
 * is a flat set of serialized fields with no behavior.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.DrugSelection.Entries
{
    /// <summary>
    /// Name makes the serialized contract name "return" instead of the class name, so payloads must
    /// use that name to deserialize into this type.
    /// </summary>
    [DataContract(Name="return")]
    public class SearchSaleDrugByApprNumberRsp : IResponseEntry
    {
        /// <summary>
        /// 返回码（"0" 为成功）
        /// </summary>
        [DataMember]
        public string ret { get; set; }

        /// <summary>
        /// If this member is absent from the payload, the list stays null rather than empty, so
        /// readers must handle both cases.
        /// </summary>
        [DataMember]
        public List<DrugInfo> result { get; set; }
    }

    [DataContract]
    public class DrugInfo
    {
        [DataMember]
        public int id { get; set; }

        [DataMember]
        public string showName { get; set; }

        [DataMember]
        public string commonName { get; set; }

        [DataMember]
        public string companyName { get; set; }

        [DataMember]
        public double price { get; set; }

        [DataMember]
        public string pictureUrl { get; set; }

        [DataMember]
        public string spec { get; set; }

        [DataMember]
        public int otc { get; set; }

        [DataMember]
        public int rcmdDrug { get; set; }

        [DataMember]
        public string dosage { get; set; }

        [DataMember]
        public string apprNumber { get; set; }

        [DataMember]
        public string drugTips { get; set; }

        [DataMember]
        public long chainSellId { get; set; }

        [DataMember]
        public long storeSellId { get; set; }

        [DataMember]
        public int controllpinType { get; set; }

        [DataMember]
        public int drugType { get; set; }
        [DataMember]
        public int isHighSale { get; set; }
    }
}
