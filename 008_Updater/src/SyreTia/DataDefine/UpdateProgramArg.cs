using System;
using System.Runtime.Serialization;
using Updater.Entity.Trade.APPMWebService;
using Version = Updater.Entity.Trade.APPMWebService.Version;

namespace SyreTia.DataDefine
{
    /// <summary>
    /// 升级程序参数
    /// </summary>
    [DataContract]
    public class UpdateProgramArg
    {
        /// <summary>
        /// 程序名称
        /// </summary>
        [DataMember]
        public string programName { get; set; }

        /// <summary>
        /// 程序类型 0：PC 端，1：PDA 端
        /// </summary>
        [DataMember]
        public string type { get; set; }

        /// <summary>
        /// 药店编号
        /// </summary>
        [DataMember]
        public string storeID { get; set; }

        /// <summary>
        /// 医师编号
        /// </summary>
        [DataMember]
        public string account { get; set; }

        /// <summary>
        /// 版本信息
        /// </summary>
        [DataMember]
        public Version version { get; set; }
    }
}
