/*
 * Device-status query implementing IRequestEntry directly; all three fields, including storeId,
 * are strings that default to empty rather than null.
 */
using System;
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.ERP.Entries.RequestEntry
{
    [DataContract]
    public class QueryDeviceStatusRequest: IRequestEntry
    {
        [DataMember]
        public String mac { get; set; } = "";
        [DataMember]
        public String storeId { get; set; } = "";
        [DataMember]
        public String creatTime { get; set; } = "";

    }
}
