/*
 * Request entry for a paged business list query, filtered by store, type and a time window.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ThirdPartyPrescription.Entries
{
    [DataContract]
    public class GetCBusiListParam : IRequestEntry
    {
        [DataMember]
        public string storeId { get; set; }

        /// <summary>
        /// Type is "0" unless the caller sets it, and page and rows are passed as strings too.
        /// </summary>
        [DataMember]
        public string type { get; set; } = "0";

        [DataMember]
        public string page { get; set; }

        [DataMember]
        public string rows { get; set; }

        [DataMember]
        public string endTime { get; set; }

        [DataMember]
        public string startTime { get; set; }
    }
}
