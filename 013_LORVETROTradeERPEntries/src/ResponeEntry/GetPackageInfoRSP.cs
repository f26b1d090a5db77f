/*
 * Package usage response whose total, storeUsed and chainUsed ints start at -1, so a new instance
 * reads -1 until each is assigned.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    [DataContract]
    public class GetPackageInfoRSP
    {
        [DataMember]
        public int total { get; set; } = -1;
        [DataMember]
        public int storeUsed { get; set; } = -1;
        [DataMember]
        public int chainUsed { get; set; } = -1;
        [DataMember]
        public String reason { get; set; }

    }
}
