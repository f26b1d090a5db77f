/*
 * Error payload with two alternative text fields, merged by errorMsg.
 */
namespace LORVETRO.Trade.YiBaoService.Entries
{
    using System.Runtime.Serialization;

    [DataContract]
    public class YibaoErrorResult
    {
        [DataMember(Name = "code")]
        public int code { get; set; }

        /// <summary>
        /// 特药
        /// </summary>
        [DataMember(Name = "message")]
        public string message { get; set; }

        /// <summary>
        /// 普通药
        /// </summary>
        [DataMember(Name = "msg")]
        public string msg { get; set; }

        /// <summary>
        /// A null, empty or whitespace-only message falls back to msg; otherwise message is
        /// returned untrimmed, so " x " stays " x ".
        /// </summary>
        [IgnoreDataMember]
        public string errorMsg => (!string.IsNullOrEmpty(message?.Trim())) ? message : msg;
    }
}
