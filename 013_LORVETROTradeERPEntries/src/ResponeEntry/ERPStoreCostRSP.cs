/*
 * Store cost response with seven string members; only oweDoctor has an initializer, so a new
 * instance holds "1" there and null in the rest.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    /// <summary>
    /// 门店费用响应实体
    /// </summary>
    [DataContract]
    public class ERPStoreCostRSP
    {
        [DataMember]
        public String deviceState { get; set; }
        [DataMember]
        public String costRemind { get; set; }
        [DataMember]
        public String oweDoctor { get; set; } = "1";
        [DataMember]
        public String monthlyType { get; set; }
        /// <summary>
        /// total and storeUsed are strings here, while GetPackageInfoRSP holds both as ints.
        /// </summary>
        [DataMember]
        public String total { get; set; }
        [DataMember]
        public String storeUsed { get; set; }
        [DataMember]
        public String promptInfo { get; set; }
    }
}
