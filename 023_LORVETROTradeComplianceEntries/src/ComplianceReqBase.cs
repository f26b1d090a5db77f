using System.Runtime.Serialization;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 合规外请求实体基类
    /// </summary>
    [DataContract]
    public abstract class ComplianceReqBase:LORVETRO.Trade.Interface.IRequestEntry
    {
        /// <summary>
        /// 应用ID
        /// </summary>
        [DataMember]
        public string appid { get; set; }
        /// <summary>
        /// 通讯token
        /// </summary>
        [DataMember]
        public string token { get; set; }
               
    }
}
