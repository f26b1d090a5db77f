/*
 * Data-contract response entry whose only serialized member is an integer timestamp.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.GetRemoteServerTime.Entries.ResponeEntry
{
    [DataContract]
    public class GetRemoteServerTimeRsp: IResponseEntry
    {
        [DataMember]
        public int timeStamp { get; set; }
    }
}
