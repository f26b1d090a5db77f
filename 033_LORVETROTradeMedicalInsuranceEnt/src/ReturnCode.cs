/*
 * Holds three strings, key, value and content, each serialized under that name. Nothing in this
 * code reads or interprets them.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.MedicalInsurance.Entries
{
    [DataContract]
    public class ReturnCode
    {
        [DataMember]
        public string key
        { get; set; }

        [DataMember]
        public string value
        { get; set; }

        [DataMember]
        public string content
        { get; set; }
    }
}
