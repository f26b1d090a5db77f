/*
 * Response payload of five string members: pay_conf, amount, storeName, address and reason; amount
 * is text here, unlike the double amount in ERPTransactionRSP.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    [DataContract]
    public class ERPGetPayStatusRSP
    {
        [DataMember]
        public String pay_conf { get; set; }
        [DataMember]
        public String amount { get; set; }
        [DataMember]
        public String storeName { get; set; }
        [DataMember]
        public String address { get; set; }
        [DataMember]
        public String reason { get; set; }

    }
}
