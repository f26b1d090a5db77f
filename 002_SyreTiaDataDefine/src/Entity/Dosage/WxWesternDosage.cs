using System.Runtime.Serialization;

namespace SyreTia.DataDefine.Entity.Dosage
{
    /// <summary>
    /// 用药剂量、非药品西药中药诊疗项目限制标准表
    /// </summary>
    [DataContract]
    public class WxWesternDosage
    {

        [DataMember]

        public string medcWayCode { get; set; }
        /// <summary>
        /// 用药途径名称
        /// </summary>
        [DataMember]

        public string medcWayDscr { get; set; }

        /// <summary>
        /// 单次剂量数量
        /// </summary>
        [DataMember]

        public string sinDoscnt { get; set; }
         /// <summary>
        /// 单次剂量数量计量单位
        /// </summary>
        [DataMember]

        public string sinDosunt { get; set; }

        /// <summary>
        /// 用药频次代码
        /// </summary>
        [DataMember]

        public string usedFrquCode { get; set; }
        /// <summary>
        /// 用药频次名称
        /// </summary>
        [DataMember]

        public string usedFrquName { get; set; }

    }

}
