/*
 * Saves a local pharmacist's audit result for one business: account (named acount), status, code
 * and reason, with the cached token.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class SavaLocalPharmAudit : TokenIdParam
    {
        [DataMember]
        public string acount;
        [DataMember]
        public long busiId;
        [DataMember]
        public int status;
        [DataMember]
        public string code;
        [DataMember]
        public string reason;
    }
}
