/*
 * Response payload of six strings: oweUse, oweAmount, owePrompt, monthlyType, promptInfo and
 * reason; monthlyType is text here, while InitChargeRSP holds it as an int.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    [DataContract]
    public class ERPMonthlyBillRSP
    {
        [DataMember]
        public String oweUse { get; set; }
        [DataMember]
        public String oweAmount { get; set; }
        [DataMember]
        public String owePrompt { get; set; }
        [DataMember]
        public String monthlyType { get; set; }
        [DataMember]
        public String promptInfo { get; set; }
        [DataMember]
        public String reason { get; set; }

    }
}
