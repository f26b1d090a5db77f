/*
 * Response payload of five string members: url, storeName, address, order_id and reason, each null
 * unless set.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    [DataContract]
    public class ERPGetPayInfoRSP
    {
        [DataMember]
        public String url { get; set; }
        [DataMember]
        public String storeName { get; set; }
        [DataMember]
        public String address { get; set; }
        [DataMember]
        public String order_id { get; set; }
        [DataMember]
        public String reason { get; set; }
    }
}
