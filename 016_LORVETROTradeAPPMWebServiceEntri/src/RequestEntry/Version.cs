/*
 * Describes an available client version: its number, the compatible version, download file URL,
 * change log and registration time, all as strings.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class Version
    {
        [DataMember]
        public string version { get; set; }
        [DataMember]
        public string compatibleVersion { get; set; }
        [DataMember]
        public string fileUrl { get; set; }
        [DataMember]
        public string changeLog { get; set; }
        [DataMember]
        public string regTime { get; set; }
    }
}
