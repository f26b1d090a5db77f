using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LORVETRO.Trade.DravoVel.Entries
{
    /// <summary>
    /// 公共返回
    /// </summary>
    [DataContract]
    public class BaseRsp : IResponseEntry
    {
        /// <summary>
        ///This is errCode.
        /// </summary>
        [DataMember]
        public string errCode { get; set; }

        /// <summary>
        ///This is errMsg.
        /// </summary>
        [DataMember]
        public string errMsg { get; set; }
    }

    /// <summary>
    /// WebServiceToRemote
    /// </summary>
    [DataContract]
    [XmlType("businessdata")]
    public class WebServiceToRemoteRsp : BaseRsp
    {
        /// <summary>
        ///This is name.
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        ///This is sex.
        /// </summary>
        [DataMember]
        public string sex { get; set; }

        /// <summary>
        ///This is birthday.
        /// </summary>
        [DataMember]
        public string birthday { get; set; }

        /// <summary>
        ///This is height.
        /// </summary>
        [DataMember]
        public string height { get; set; }

        /// <summary>
        ///This is weight.
        /// </summary>
        [DataMember]
        public string weight { get; set; }
    }
}
