/*
 * Request entry whose only serialized field is the macId string, sent through its data contract.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.StoreRemoteConfig.Entries
{
    [DataContract]
    public class GetLimitStoreConfigReq : IRequestEntry
    {
        [DataMember]
        public string macId { get; set; }
    }
}
