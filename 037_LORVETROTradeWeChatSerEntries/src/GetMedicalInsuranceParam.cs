/*
 * Request entry holding a terminal's identifiers together with the hospital code, department code
 * and session id for a medical insurance call. Every property is a data member, so each one
 * serializes under its own property name. isTest defaults to false.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;
namespace LORVETRO.Trade.WeChatSer.Entries
{

    /// <summary>
    /// 参数
    /// </summary>
    [DataContract]
    public class GetMedicalInsuranceParam : IRequestEntry
    {
        /// <summary>
        /// No initializer is given, so these strings stay null when unset, unlike request types
        /// that default their strings to "".
        /// </summary>
        [DataMember]
        public string type { get; set; }
        /// <summary>
        /// 终端编号
        /// </summary>
        [DataMember]
        public string storeId { get; set; }
        [DataMember]
        public string source { get; set; }
        [DataMember]
        public string mac { get; set; }
        [DataMember]
        public string chainId { get; set; }
        [DataMember]
        public string appId { get; set; }

        /// <summary>
        /// 社保中心提供的医院编码(药材公司编码)
        /// </summary>
        [DataMember]
        public string ysbm { get; set; }
        /// <summary>
        /// 社保中心提供的科室编码(药材公司编码)
        /// </summary>
        [DataMember]
        public string ksbm { get; set; }
        /// <summary>
        /// 终端机会话ID
        /// </summary>
        [DataMember]
        public string sessionId { get; set; }
        /// <summary>
        /// 测试
        /// </summary>
        [DataMember]
        public bool isTest { get; set; }
    }
}
