/*
 * Data contracts for a business list response: GetCBusiListData holds a count plus BusiInfo
 * entries, and each entry carries its Drug lines and audit fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ThirdPartyPrescription.Entries
{
    [DataContract]
    public class GetCBusiListData
    {
        /// <summary>
        /// The count arrives as a string, not a number.
        /// </summary>
        [DataMember]
        public string count { get; set; }

        [DataMember]
        public List<BusiInfo> busiList { get; set; }
    }
    [DataContract]
    public class BusiInfo
    {
        [DataMember]
        public long busiId { get; set; }

        [DataMember]
        public string startTime { get; set; }

        [DataMember]
        public string auditUrl { get; set; }

        [DataMember]
        public List<Drug> drugs { get; set; }

        [DataMember]
        public string docResult { get; set; }

        /// <summary>
        /// Nullable, so a missing prescription type stays null rather than becoming zero.
        /// </summary>
        [DataMember]
        public int? presType { get; set; }

        /// <summary>
        /// Set to -1 rather than 0 when an instance is constructed.
        /// </summary>
        [DataMember]
        public int status { get; set; } = -1;

        /// <summary>
        /// Set to -1 on construction, like status.
        /// </summary>
        [DataMember]
        public int docStatus { get; set; } = -1;
    }
    [DataContract]
    public class Drug
    {
        [DataMember]
        public string drugName { get; set; }

        [DataMember]
        public double drugNum { get; set; }

        [DataMember]
        public int otc { get; set; }

        [DataMember]
        public string drugId { get; set; }
    }
}
