using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.Compliance.Entries
{
    /// <summary>
    /// 合规应答实体
    /// </summary>
    [DataContract]
    public class Result<T>:IResponseEntry
    {
        /// <summary>
        /// 返回码键值
        /// </summary>
        [DataMember]
        public KeyValue returnCode { get; set; }

        /// <summary>
        /// 正常返回的实体
        /// </summary>
        [DataMember]
        public T data { get; set; }
    }
}
