/*
 * Requests the phone number tied to one business id, with the token from TokenIdParam.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class GetPhoneByBusinessIdParam : TokenIdParam
    {
        [DataMember]
        public long businessId { get; set; }
    }
}
