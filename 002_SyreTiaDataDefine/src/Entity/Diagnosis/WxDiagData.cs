/*
 * Carries one diagnosis entry as a data contract: its id, code and name, each serialized as a
 * string under its own property name.
 */
using System.Runtime.Serialization;

namespace SyreTia.DataDefine.Entity.Diagnosis
{
    /// <summary>
    /// No default values, so any field absent from the input stays null.
    /// </summary>
    [DataContract]
    public class WxDiagData
    {
        /// <summary>
        /// 诊断
        /// </summary>
        [DataMember]
        public string diagId { get; set; }

        /// <summary>
        /// 诊断Code
        /// </summary>
        [DataMember]
        public string diagCode { get; set; }

        /// <summary>
        /// 诊断Name
        /// </summary>
        [DataMember]
        public string diagName { get; set; }

    }
}
