/*
 * Request data contract for an inquiry status query; its single data member carries the inquiry
 * order identifier.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.FTHuNanMIService.Entries
{
    [DataContract]
    public class GetInquiryStatusParam : IRequestEntry
    {
        /// <summary>
        /// 询单编号，询单编号
        /// </summary>
        [DataMember]
        public string inquiryOrderId { get; set; }
    }

}
