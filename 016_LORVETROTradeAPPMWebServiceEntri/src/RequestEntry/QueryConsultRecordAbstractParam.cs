/*
 * Request for consultation-record summaries in a startTime to endTime window, given as strings and
 * filtered by type. The constructor copies tokenId from the shared RequestCachData instance at
 * creation, so a token refreshed later is not picked up by an existing object.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class QueryConsultRecordAbstractParam : CommonParam
    {
        [DataMember]
        public string tokenId { get; set; }
        
        [DataMember]
        public string startTime { get; set; }
        
        [DataMember]
        public string endTime { get; set; }

        /// <summary>
        /// 显示的记录类型0 普通{默认}(type值, 对应c#端值: SaleType数据类型 , Field.type)
        /// </summary>
        [DataMember]
        public int type { get; set; }

        public QueryConsultRecordAbstractParam()
        {
            this.tokenId = RequestCachData.Instance.tokenId;
        }
    }
}
