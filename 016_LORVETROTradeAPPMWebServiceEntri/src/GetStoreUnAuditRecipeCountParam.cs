/*
 * Request for a store's prescription audit count: a store id, a time window given as strings
 * rather than DateTime, and a type code, on top of TokenIdParam.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries
{
    // 请求——获取门店处方审核数
    [DataContract]
    public class GetStoreUnAuditRecipeCountParam : RequestEntry.TokenIdParam
    {
        [DataMember]
        public long storeId { get; set; }
        [DataMember]
        public string startTime { get; set; }
        [DataMember]
        public string endTime { get; set; }
        [DataMember]
        public int type { get; set; }
    }
}
