/*
 * Response contract for a document audit status query, carrying status, audit URL, result text and
 * business id.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ThirdPartyPrescription.Entries
{
    /// <summary>
    /// 获取单据审核状态出参
    /// </summary>
    [DataContract]
    public class GetAuitStatusData
    {
        [DataMember]
        public string status { get; set; }

        [DataMember]
        public string auditUrl { get; set; }

        [DataMember]
        public string result { get; set; }

        /// <summary>
        /// The id is a string here, while BusiInfo holds its busiId as a long.
        /// </summary>
        [DataMember]
        public string busiId { get; set; }
    }
}
