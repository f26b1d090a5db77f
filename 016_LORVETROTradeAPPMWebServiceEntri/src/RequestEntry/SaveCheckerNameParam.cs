/*
 * Records the checker's name against one business, identified by busiId and code, with the token
 * from TokenIdParam.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class SaveCheckerNameParam : TokenIdParam
    {
        [DataMember]
        public long busiId { get; set; }
        [DataMember]
        public string checker { get; set; }
        [DataMember]
        public string code { get; set; }
    }
}
