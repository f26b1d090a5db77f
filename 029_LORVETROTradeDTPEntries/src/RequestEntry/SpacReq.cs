/*
 * Request entry carrying a single goods id string, plus the token inherited from RequestBase.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.RequestEntry
{
    [DataContract]
    public class SpacReq : RequestBase
    { 
        [DataMember]
        public string goodsid { set; get; }
    }
}
