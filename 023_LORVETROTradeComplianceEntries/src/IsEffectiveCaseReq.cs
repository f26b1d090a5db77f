using System.Runtime.Serialization;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 校验合规个案请求实体（是否上传过）
    /// </summary>
    [DataContract]
    public class IsEffectiveCaseReq:ComplianceReqBase
    {
        /// <summary>
        /// 账号ID
        /// </summary>
        [DataMember]
        public string ftId { get; set; }
              
        
    }
}
