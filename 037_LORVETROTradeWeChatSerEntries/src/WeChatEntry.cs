/*
 * Shared data contract shapes: a key paired with both an integer and a string value, a generic
 * response envelope wrapping a typed result with a code and message, and a holder for a URL, an
 * expiry in seconds and a ticket. Both the envelope and the holder carry picType.
 */
namespace LORVETRO.Trade.WeChatSer.Entries
{
    using LORVETRO.Trade.Interface;
    using System.Runtime.Serialization;
    /// <summary>
    /// 参数
    /// </summary>
    [DataContract]
    public class KeyValue
    {
        [DataMember]
        public string key { get; set; }
        [DataMember]
        public int value { get; set; }
        [DataMember]
        public string strValue { get; set; }
    }

    /// <summary>
    /// 响应实体类
    /// </summary>
    [DataContract]
    public class Result<T> : IResponseEntry
    {
        /// <summary>
        /// A newly constructed result reports "-1" until a code is assigned.
        /// </summary>
        [DataMember]
        public string resultCode { get; set; } = "-1";

        [DataMember]
        public string msg { get; set; }

        [DataMember]
        public T result { get; set; }

        /// <summary>
        /// 用于获取二维码时回传，获取的是统一公众号开通类型;为bma时统一公众Bma小程序;为child儿童版小程序二维码
        /// </summary>

        [DataMember(Name = "picType")]
        public string PicType { get; set; }
    }
    [DataContract]
    public class WCOAResult
    {
        /// <summary>
        /// Serialized as url rather than Url. ExpireSeconds maps to expire_seconds in the same way.
        /// </summary>
        [DataMember(Name = "url")]
        public string Url { get; set; }
        [DataMember(Name = "expire_seconds")]
        public double ExpireSeconds { get; set; }
        [DataMember]
        public string ticket { get; set; }
        /// <summary>
        /// 用于获取二维码时回传，获取的是统一公众号开通类型;为bma时统一公众Bma小程序;为child儿童版小程序二维码
        /// </summary>

        [DataMember(Name = "picType")]
        public string PicType { get; set; }
    }
}
