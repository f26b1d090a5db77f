/*
 * Serializable pair of strings: a URL and a business id.
 */
using System.Runtime.Serialization;

namespace DradaRio.Business
{
    [DataContract]
    public class ThirdPartyData
    {
        [DataMember]
        public string url { get; set; }

        [DataMember]
        public string busiId { get; set; }
       
    }
}
