using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /// <summary>
    /// URL : /pres/getYibaoPresList<br />
    ///请求方式：POST<br />
    ///请求头：<br />
    ///{<br />
    ///   token:xxx<br />
    ///}<br />
    ///请求体(JSON）：<br />
    ///{<br />
    ///"page":1,// 页数<br />
    ///"rows":20,//查询条数<br />
    ///"storeId":1867270118175555584,//门店id<br />
    ///"audit":1,//0--待开方  1--待审核  3--已审核（已通过+已拒绝）<br />
    ///"startTime":"2024-12-01",//开始时间<br />
    ///"endTime":"2024-12-07",//年月日-结束时间<br />
    ///}
    /// </summary>
    [DataContract]
    public class GetYibaoPresListParam : TokenIdParam
    {
        /// <summary>
        /// 页数
        /// </summary>

        [DataMember(Name = "page")]
        public int page { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>

        [DataMember(Name = "storeId")]
        public long storeId { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember(Name = "endTime")]
        public string endTime { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember(Name = "startTime")]
        public string startTime { get; set; }

        /// <summary>
        /// 查询条数
        /// </summary>
        [DataMember(Name = "rows")]
        public int rows { get; set; }

        /// <summary>
        /// 0--待开方  1--待审核  3--已审核（已通过+已拒绝）
        /// </summary>
        [DataMember(Name = "audit")]
        public int audit { get; set; }

        public GetYibaoPresListParam()
        {
        }

        public GetYibaoPresListParam(int page, long storeId, string startTime, string endTime, int rows, int _audit)
        {
            this.page = page;
            this.storeId = storeId;
            this.endTime = endTime;
            this.startTime = startTime;
            this.rows = rows;
            this.audit = _audit;
        }
    }
}
