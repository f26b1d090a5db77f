/*
 * Builds the save request for a video business: who handles it, the store and hospital, the
 * customer's details and the drugs to dispense. SaveCVideoBusiParam gets its token from
 * TokenIdParam and holds a list of CVideoBusiDrug. Each entry names one drug by store and chain
 * sell ids, batch, whole-number quantity, unit, spec and dosage.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class SaveCVideoBusiParam : TokenIdParam
    {
        [DataMember]
        public string account { get; set; }
        [DataMember]
        public long hospitalId { get; set; }
        [DataMember]
        public long storeId { get; set; }
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public int presType { get; set; }
        [DataMember]
        public string custName { get; set; }
        [DataMember]
        public int custSex { get; set; }
        /// <summary>
        /// Age is text here while monthAge is an int, so both forms can be sent.
        /// </summary>
        [DataMember]
        public string custAge { get; set; }
        [DataMember]
        public int monthAge { get; set; }
        [DataMember]
        public string syptmFlag { get; set; }
        [DataMember]
        public double weight { get; set; }
        [DataMember]
        public string guoms { get; set; }
        [DataMember]
        public string phone { get; set; }
        [DataMember]
        public string sfz { get; set; }
        [DataMember]
        public string sfzUrl { get; set; }
        [DataMember]
        public int confirmed { get; set; }
        [DataMember]
        public string remark { get; set; }
        [DataMember]
        public string pharmAdvice { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is sent empty rather than null when no tags are added.
        /// drugs has no such default.
        /// </summary>
        [DataMember]
        public List<string> tags { get; set; } = new List<string>();
        [DataMember]
        public List<CVideoBusiDrug> drugs { get; set; }
        [DataMember]
        public int drugQueryType { get; set; }
    }

    public class CVideoBusiDrug
    {
        [DataMember]
        public long storeSellId { get; set; }
        [DataMember]
        public long chainSellId { get; set; }
        [DataMember]
        public long drugId { get; set; }
        [DataMember]
        public string batch { get; set; }
        /// <summary>
        /// Whole units only, unlike the double drugNum in RecommendDrugInfoRes.
        /// </summary>
        [DataMember]
        public int drugNum { get; set; }
        [DataMember]
        public string drugUnit { get; set; }
        [DataMember]
        public string spec { get; set; }
        [DataMember]
        public string dosage { get; set; }
    }
}
