/*
 * Shared request contract with appid, token, a numeric storeId and mac; subclasses inherit these
 * members and serialize them next to their own DataMember fields.
 */
using System;
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.ERP.Entries.RequestEntry
{
    [DataContract]
    public class ERPRequestBase:IRequestEntry
    {
        [DataMember]
        public String appid { get; set; }
        [DataMember]
        public String token { get; set; }
        [DataMember]
        public long storeId { get; set; }
        [DataMember]
        public String mac { get; set; }

    }
}
