/*
 * Defines three data-contract shapes: a pharmacist event with an integer, a string and a JSON
 * value, a log entry with a level and a message, and a holder for one fixed code string. The first
 * two also carry an IntPtr user_data value passed along with them.
 */
using SyreTia.DataDefine;
using JalriNix;
using System;
using System.Runtime.Serialization;

namespace DradaRio.Business
{
    [DataContract()]
     public class ConsultSDKCallbackData
    {
        [DataMember()]
        public PharmacistEvent PEvent { get; set; }
        [DataMember()]
        public int int_val { get; set; }
        [DataMember()]
        public string string_val { get; set; }
        [DataMember()]
        public string json_val { get; set; }
        [DataMember()]
        public IntPtr user_data { get; set; }
    }
    [DataContract()]
    public class ConsultLogCallbackData
    {
        [DataMember()]
        public int level { get; set; }
        [DataMember()]
        public string log_msg { get; set; }
        [DataMember()]
        public IntPtr user_data { get; set; }
    }
    [DataContract()]
    public class DravoVelData
    {
        /// <summary>
        /// 严康固定参数
        /// </summary>
        [DataMember]
        public string icpcode { get; set; }
    }
}
