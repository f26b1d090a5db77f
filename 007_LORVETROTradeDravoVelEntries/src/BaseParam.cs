using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LORVETRO.Trade.DravoVel.Entries
{
    /// <summary>
    /// 公共参数
    /// </summary>
    [DataContract]
    public class BaseParam : IRequestEntry
    {
        /// <summary>
        /// This is cardNo.
        /// </summary>
        [DataMember]
        public string cardNo { get; set; }

        /// <summary>
        /// This is icpcode.
        /// </summary>
        [DataMember]
        public string icpcode { get; set; }

        /// <summary>
        /// This is time.
        /// </summary>
        [DataMember]
        public long time { get; set; }

        /// <summary>
        /// This is key.
        /// </summary>
        [DataMember]
        public string key { get; set; }
    }

    /// <summary>
    /// WebServiceToRemote
    /// </summary>
    [DataContract]
    [XmlType("businessdata")]
    public class WebServiceToRemoteParam : BaseParam
    {
        /// <summary>
        /// This is functioncode.
        /// </summary>
        [DataMember]
        public string functioncode { get; set; }
    }
}
