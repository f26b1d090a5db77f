/*
 * Consult-doctor query filter with integer type, preWay, tcm and online flags and lists of
 * department and title ids. It is sent with the cached token from TokenIdParam.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class GetConsultDoctorParam : TokenIdParam
    {
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public int preWay { get; set; }
        [DataMember]
        public int tcm { get; set; }
        [DataMember]
        public int online { get; set; }
        [DataMember]
        public List<long> dpmtIds { get; set; }
        [DataMember]
        public List<long> titleIds { get; set; }
    }
}
