/*
 * Response holding an int monthlyType that starts at -1 until assigned, plus a reason string.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    [DataContract]
    public class InitChargeRSP
    {
        [DataMember]
        public int monthlyType { get; set; } = -1;
        [DataMember]
        public String reason { get; set; }
    }
}
