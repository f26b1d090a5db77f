/*
 * Gets register records for one store over a time range. startTime and endTime are plain strings
 * that the caller formats.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class GetRegisterRecordListParam : TokenIdParam
    {
        [DataMember]
        public long storeId { get; set; }
        [DataMember]
        public string startTime { get; set; }
        [DataMember]
        public string endTime { get; set; }
    }
}
