using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /// <summary>
    /// 返回结果
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [DataContract]
    public class Result<T> : IResponseEntry
    {
        /// <summary>
        /// 结果码
        /// </summary>
        [DataMember(Name = "resultCode")]
        public int resultCode { get; set; } = -1;

        /// <summary>
        /// 返回消息
        /// </summary>
        [DataMember(Name = "msg")]
        public string msg { get; set; }

        /// <summary>
        /// 返回结果对象
        /// </summary>
        [DataMember(Name = "result")]
        public T result { get; set; }
    }
}
