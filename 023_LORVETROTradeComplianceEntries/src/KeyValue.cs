using System.Runtime.Serialization;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 返回码键值说明
    /// </summary>
    [DataContract]
    public class KeyValue
    {
        /// <summary>
        /// 返回码
        /// </summary>
        [DataMember]
        public string key { get; set; }

        /// <summary>
        /// 返回值
        /// </summary>
        [DataMember]
        public string value { get; set; }

        /// <summary>
        /// 返回码描述内容
        /// </summary>
        [DataMember]
        public string content { get; set; }
    }
}
