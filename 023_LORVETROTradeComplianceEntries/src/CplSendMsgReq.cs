using System.Runtime.Serialization;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 合规发送短信请求参数
    /// </summary>
    [DataContract]
    public class CplSendMsgReq:ComplianceReqBase
    {              
        
        /// <summary>
        /// 客户的手机号码
        /// </summary>
        [DataMember]
        public string phone {get;set;}  
        
           
        
    }    
}
