/*
 * Request entry for the audit status query, naming the store and the business document whose
 * status is wanted.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ThirdPartyPrescription.Entries
{
    /// <summary>
    /// 获取单据审核状态入参
    /// </summary>
    [DataContract]
    public class GetAuitStatusParam : IRequestEntry
    {
        [DataMember]
        public string storeId { get; set; }
        [DataMember]
        public string busiId { get; set; }
    }
}
