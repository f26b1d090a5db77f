/*
 * Holds a result whose wire keys url and expire_seconds are bound to Pascal-case properties
 * through explicit DataMember names.
 */
using System.Runtime.Serialization;

namespace JalriNix
{
    [DataContract]
    public class WCOAResult
    {
        [DataMember(Name = ("url"))]
        public string Url { get; set; }

        [DataMember(Name = ("expire_seconds"))]
        public double ExpireSeconds { get; set; }
    }
}
