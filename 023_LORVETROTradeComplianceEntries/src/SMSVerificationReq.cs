using System.Runtime.Serialization;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 合规验证短信请求参数
    /// </summary>
    [DataContract]
    public class SMSVerificationReq:ComplianceReqBase
    {
        /// <summary>
        /// 客户的手机号码 hmac_sha1({账号ID}, {保底密钥})
        /// </summary>
        [DataMember]
        public string phone { get; set; }

        /// <summary>
        /// 客户输入的短信验证码
        /// </summary>
        [DataMember]
        public string msgCode { get; set; }
              
        
    }
}
