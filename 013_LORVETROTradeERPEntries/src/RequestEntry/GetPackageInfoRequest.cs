/*
 * Request contract adding only a monthlyType string to the shared request fields.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.RequestEntry
{
    [DataContract]
    public class GetPackageInfoRequest : ERPRequestBase
    {
        [DataMember]
        public String monthlyType{ get; set; }
    }
}
