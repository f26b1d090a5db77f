/*
 * Serializable payload carrying a single ftId string; it implements no entry interface.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 合规验证短信应答参数
    /// </summary>
    [DataContract]
    public class SMSVerificationRspData
    {
        [DataMember]
        public string ftId { get; set; }
    }
}
