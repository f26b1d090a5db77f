/*
 * Serializable doctor entry with account and paging fields, deserialized by GetFamousDoctors.
 */
using System.Runtime.Serialization;

namespace DradaRio
{
    [DataContract]
    public class FamousDoctor
    {
        [DataMember]
        public string account;

        [DataMember]
        public int page;

        [DataMember]
        public int rows;
    }
}
