/*
 * Reply with string code and msg and a single DeliveryMode as data, whereas sel_clerkRsp returns a
 * list of DeliveryMode2.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class pre_sel_clerkRsp : IResponseEntry
    { 
        [DataMember]
        public string code { set; get; }
        [DataMember]
        public string msg { set; get; }

        [DataMember]
        public DeliveryMode data { set; get; }
        

    }
}
