/*
 * Based on CommonParam, so callers must set tokenId themselves.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    public class GetConfigReq : CommonParam
    {
        [DataMember]
        public string tokenId { get; set; }
    }
}
