/*
 * Queries one consult record by busiId and code. Its tokenId is not filled automatically and must
 * be set by the caller.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class QueryConsultRecordDetailParam : CommonParam
    {
        [DataMember]
        public string tokenId;
        [DataMember]
        public long busiId;
        [DataMember]
        public string code;
    }
}
