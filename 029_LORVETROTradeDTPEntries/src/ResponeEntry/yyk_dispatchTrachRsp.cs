/*
 * Tracking reply: string code and msg with a list of logistics entries, each holding a remark, an
 * address and a time string array. Like getEJcategoryRsp, it does not implement IResponseEntry.
 */
using LORVETRO.Trade.Interface;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class yyk_dispatchTrachRsp
    { 
        [DataMember]
        public string code { set; get; }
        [DataMember]
        public List<logistics> data { set; get; }
        [DataMember]
        public string msg { set; get; }
    }

    [DataContract]
    public class logistics
    {
        [DataMember]
        public string remark { set; get; }
        [DataMember]
        public string address { set; get; }
        [DataMember]
        public string[] time { set; get; }
    }
}
