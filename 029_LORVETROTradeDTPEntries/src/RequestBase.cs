/*
 * Data-contract base that gives request entries a serialized token, empty by default instead of
 * null.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.DTP.Entries
{
    [DataContract]
    public abstract class RequestBase : IRequestEntry
    {
        [DataMember]
        public string token { get; set; } = "";
    }
}
