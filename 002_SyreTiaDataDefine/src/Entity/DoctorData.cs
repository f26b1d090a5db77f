using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SyreTia.DataDefine.Entity
{
    /// <summary>
    /// 医生信息
    /// </summary>
    [DataContract]
    public class DoctorData
    {
        #region 数据域定义

        /// <summary>
        /// 医生账号
        /// </summary>
        [DataMember]
        public string account { get; set; } = "";

        /// <summary>
        /// 多个科室的列表
        /// </summary>
        [DataMember]
        public List<long> dpmtIdList { get; set; }

        /// <summary>
        /// 己方合作医院ID
        /// </summary>
        [DataMember]
        public string ybHospitalId { get; set; }
        #endregion

    }
}
