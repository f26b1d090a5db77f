/*
 * Order-submission reply with a numeric resultCode, a msg and a plain result string; it does not
 * use the ResponseBase envelope.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class addOrderRsp : IResponseEntry
    { 
        [DataMember]
        public int resultCode { set; get; }
        [DataMember]
        public string msg { set; get; }
        [DataMember]
        public string result { set; get; } 
    } 
    
}
