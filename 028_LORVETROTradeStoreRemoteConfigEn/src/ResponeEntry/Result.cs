using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.StoreRemoteConfig.Entries.ResponeEntry
{
    /// <summary>
    /// 基础返回对象
    /// </summary>
    [DataContract]
    public class Result<T>:IResponseEntry
    {
        /// <summary>
        /// 1为正常
        /// </summary>
        [DataMember]
        public int resultCode { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        [DataMember]
        public T result { get; set; }
    }
}
