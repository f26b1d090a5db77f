/*
 * Response data contract pairing an integer inquiry status with a reason string, which its comment
 * describes as a rejection reason.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.FTHuNanMIService.Entries.ResponseEntry
{
    [DataContract]
    public class InquiryStatus
    {
        /// <summary>
        /// 拒绝理由
        /// </summary>
        [DataMember]
        public string reason { get; set; }
        /// <summary>
        /// 询价状态
        /// </summary>
        [DataMember]
        public int inquiryStatus{get;set;}
    }
}
