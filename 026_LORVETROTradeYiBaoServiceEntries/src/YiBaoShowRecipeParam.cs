using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /// <summary>
    /// URL : /pres/showRecipe <br />
    ///请求方式：POST<br />
    ///请求头：<br />
    ///{<br />
    ///   token:xxx<br />
    ///}<br />
    ///请求体(JSON）：<br />
    ///{<br />
    ///"presId":1867270118175555584,//电子处方id<br />
    /// }
    /// </summary>
    [DataContract]
    public class YiBaoShowRecipeParam : TokenIdParam
    {
        /// <summary>
        /// 电子处方id
        /// </summary>
        [DataMember(Name = "presId")]
        public long presId { get; set; }
    }
}
