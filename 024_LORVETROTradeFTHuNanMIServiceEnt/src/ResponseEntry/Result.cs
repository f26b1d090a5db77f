/*
 * Generic response envelope pairing a payload of any type T with a custom integer error code and a
 * message text.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.FTHuNanMIService.Entries.ResponseEntry
{
    [DataContract]
    public class Result<T>:IResponseEntry
    {
        /// <summary>
        /// 自定义错误码
        /// </summary>
        [DataMember]
        public int code { get; set; }
        /// <summary>
        /// 消息描述
        /// </summary>
        [DataMember]
        public string msg { get; set; }
        /// <summary>
        /// 返回数据集
        /// </summary>
        [DataMember]
        public T data { get; set; }
    }
}
