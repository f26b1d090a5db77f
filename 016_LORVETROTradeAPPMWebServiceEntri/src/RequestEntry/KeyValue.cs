/*
 * Holds a keyed setting entry and a local pharmacist summary, both plain data contracts.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class KeyValue
    {
        [DataMember]
        public string key { get; set; }
        [DataMember]
        public int value { get; set; }
        /// <summary>
        /// Carries a text value alongside the integer value, and either one may be left unset.
        /// </summary>
        [DataMember]
        public string strValue { get; set; }
    }

    /// <summary>
    /// 本地药师
    /// </summary>
    [DataContract]
    public class LocalPharm
    {
        [DataMember]
        public string account { get; set; }
        [DataMember]
        public string fullName { get; set; }
        /// <summary>
        /// New instances start with this relative image path until an avatar is assigned.
        /// </summary>
        [DataMember]
        public string avatar { get; set; } = "pic/zixun_s.png";
        [DataMember]
        public string title { get; set; }
    }
}
