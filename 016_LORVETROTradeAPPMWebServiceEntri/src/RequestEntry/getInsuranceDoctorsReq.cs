/*
 * Requests insurance doctors filtered by integer type and online flags, with the cached token from
 * TokenIdParam.
 */
using System.Collections.Generic;using System.Text;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class getInsuranceDoctorsReq : TokenIdParam
    {
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public int online { get; set; }
    }
}
