/*
 * Request contract adding a type string and a numeric month to the shared ERP request fields.
 */
using System;
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.RequestEntry
{
    [DataContract]
    public class ERPGetQrCodeRequest : ERPRequestBase
    {
        [DataMember]
        public String type { get; set; }
        [DataMember]
        public long month { get; set; }
    }
}
