/*
 * Serializable payload carrying a token and its expiry as plain strings, implementing no entry
 * interface.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 获取合规token应答参数
    /// </summary>
    [DataContract]
    public class GetTokenRsp
    {
        [DataMember]
        public string expire { get; set; }

        [DataMember]
        public string token { get; set; }
    }
}
