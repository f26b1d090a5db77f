/*
 * Request binding prescription busiId to a phone number with a code; it extends CommonParam and
 * declares its own tokenId, which nothing here fills, so callers must set it.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    // 请求——绑定处方和手机号
    [DataContract]
    public class BindPhonePresParam : CommonParam
    {
        [DataMember]
        public long busiId { get; set; }

        [DataMember]
        public string tokenId { get; set; }

        [DataMember]
        public string phone { get; set; }

        [DataMember]
        public string code { get; set; }
    }
}
