/*
 * Looks up consult records by wxId within one chain, with the token set by TokenIdParam.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class GetConsultRecordByWxIdParam : TokenIdParam
    {
        [DataMember]
        public string wxId { get; set; }

        [DataMember]
        public long chainId { get; set; }
    }
}
