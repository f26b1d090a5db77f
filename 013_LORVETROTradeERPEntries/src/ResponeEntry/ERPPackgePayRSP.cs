/*
 * Response payload of four strings: order_id, url, address and storeName; unlike ERPGetPayInfoRSP
 * it has no reason member.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    [DataContract]
    public class ERPPackgePayRSP
    {
        [DataMember]
        public String order_id { get; set; }
        [DataMember]
        public String url { get; set; }
        [DataMember]
        public String address { get; set; }
        [DataMember]
        public String storeName { get; set; }
    }
}
