/*
 * Data contracts for network scan details, scan entries and a per-store scan result. Only members
 * marked [DataMember] cross the wire, under their own names. ScanResult.state and ScanData.type
 * are plain ints.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalriNix
{   
    [DataContract]
    public class IpDetails
    {
        [DataMember]
        public string ip { get; set; } = string.Empty;
        [DataMember]
        public List<string> data { get; set; }
        /// <summary>
        /// addr and networkName lack [DataMember], so serialization skips them and only code
        /// holding the object sets them.
        /// </summary>
        public string addr = string.Empty;
        public string networkName = string.Empty;
    }

    [DataContract]
    public class ScanData
    {
        [DataMember]
        public string addrs { get; set; }
        [DataMember]
        public int type { get; set; }
    }

    [DataContract]
    public class ScanResult
    {
        [DataMember]
        public long storeId { get; set; }

        [DataMember]
        public string ipAddress { get; set; }

        [DataMember]
        public string networkType { get; set; }

        [DataMember]
        public int state { get; set; }

        [DataMember]
        public string storeName { get; set; }
    }
}
