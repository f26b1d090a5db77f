using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /// <summary>
    /// URL : /pres/showWaitPresList<br />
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
    /// 表示查看待审核列表<br />
    /// }
    /// </summary>
    [DataContract]
    public class GetYiBaoShowWaitPresListParam : TokenIdParam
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
        /// 查询条数
        /// </summary>
        [DataMember(Name = "rows")]
        public int rows { get; set; }
    }
}
