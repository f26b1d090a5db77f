/*
 * Reply with string code and msg and a list of DeliveryMode2 options as data; the list is null
 * when the payload omits it.
 */
using LORVETRO.Trade.Interface;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class sel_clerkRsp : IResponseEntry
    { 
        [DataMember]
        public string code { set; get; }
        [DataMember]
        public string msg { set; get; }

        [DataMember]
        public List<DeliveryMode2> data { set; get; }
        

    }
}
