using System.Runtime.Serialization;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 获取合规验证码请求参数
    /// </summary>
    [DataContract]
    public class GetTokenReq:LORVETRO.Trade.Interface.IRequestEntry
    {

        /// <summary>
        /// 应用ID（系统级常量，请参阅 session 模块）
        /// </summary>
        [DataMember]
        public string  appid { get; set; }

        /// <summary>
        /// 标识（HTS2.0默认为0）（如包含0则做验证，不包含0则不做验证）
        /// </summary>
        [DataMember]
        public string flag { get; set; }

        /// <summary>
        /// 请求的时间戳（“年月日时分秒” 如：20150527104300）
        /// </summary>
        [DataMember]
        public string timestamp { get; set; }

        /// <summary>
        /// 签名（原始数据 = 应用ID + 请求的时间戳; 计算方法：把原始数据转为MD5加密的字符串，然后转为大写为最终结果）
        /// </summary>
        [DataMember]
        public string sign { get; set; }
    }    
}
