using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /// <summary>
    /// URL : /pres/sharePresByScanCodePaySave <br />
    ///请求方式：POST<br />
    ///请求头：<br />
    ///{<br />
    ///   token:xxx<br />
    ///}<br />
    ///请求体(JSON）：<br />
    ///{<br />
    ///"id":1867270118175555584,//待审核处方表主键Id<br />
    /// }
    /// </summary>
    [DataContract]
    public class YiBaoShowWaitPresCommonParam : TokenIdParam
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember(Name = "id")]
        public long id { get; set; }
    }
}
