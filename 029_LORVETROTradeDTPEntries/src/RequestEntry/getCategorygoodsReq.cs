/*
 * Paged request for the goods of one category with an optional cond filter; page starts at 1 and
 * cond at empty, while psize stays 0 unless set.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.RequestEntry
{
    [DataContract]
    public class getCategorygoodsReq : RequestBase
    { 
        [DataMember]
        public string categoryid { set; get; }
        [DataMember]
        public int psize { set; get; }
        [DataMember]
        public string cond { set; get; } = "";
        [DataMember]
        public int page { set; get; } = 1;
    }
}
