/*
 * Payment request contract adding a type string, a whole-number Amount and a monthlyType string to
 * the shared request fields.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.RequestEntry
{
    [DataContract]
    public class ERPPackgePayRequest : ERPRequestBase
    {
        [DataMember]
        public String type { get; set; }
        [DataMember]
        public long Amount { get; set; }
        [DataMember]
        public String monthlyType { get; set; }


    }
}
