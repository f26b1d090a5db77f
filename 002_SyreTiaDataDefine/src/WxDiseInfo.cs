using System.Runtime.Serialization; 

namespace SyreTia.DataDefine
{
    /// <summary>
    /// Serializes six string fields as a data contract: the ideFixmedins number and name, the
    /// opspDise code and name, and begndate and enddate, which are kept as plain strings and never
    /// parsed.
    /// </summary>
    [DataContract]
    public class WxDiseInfo
    {
        [DataMember]
        public string ideFixmedinsNo { get; set; }

        [DataMember]
        public string ideFixmedinsName { get; set; }

        [DataMember]
        public string opspDiseCode { get; set; }

        [DataMember]
        public string opspDiseName { get; set; }

        [DataMember]
        public string begndate { get; set; }

        [DataMember]
        public string enddate { get; set; }

    }
}
