using System.Collections.Generic;
using System.Runtime.Serialization;


namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    /// <summary>
    /// 获取医生和药师列表(医药顾问，视频问诊)（返回）
    /// 播药精灵服务端接口
    /// </summary>
    [DataContract]
    public class GetDoctorAndPharmListData<Drug>
    {
        /// <summary>
        /// 是否用科室查询
        /// </summary>
        [DataMember]
        public string isUseDpmtId { get; set; }
        /// <summary>
        /// 科室ID
        /// </summary>
        [DataMember]
        public List<long> dpmtIds { get; set; }

        /// <summary>
        /// 医生类型  0普通，1处方医生,2在线问诊，4复诊，7质控医生
        /// </summary>
        [DataMember]
        public int consultType { get; set; }

        /// <summary>
        /// 科室类型 0普通，2在线问诊, 3多种业务
        /// </summary>
        [DataMember]
        public int dpmtBusiType { get; set; }

        [DataMember]
        public List<DoctorStatus> doctorList { get; set; }

        /// <summary>
        /// 药品种类(0非医保职工,1医保职工,2OTC职工,3慢性病)
        /// </summary>
        [DataMember]
        public int drugType { get; set; }

        /// <summary>
        /// 是否覆盖用药建议 0：否 1：是
        /// </summary>
        [DataMember]
        public int isCover { get; set; }

        /// <summary>
        /// 药品List
        /// </summary>
        [DataMember]
        public List<Drug> drugList { get; set; }

        /// <summary>
        /// 专科医生列表中的药师账号
        /// </summary>
        [DataMember]
        public List<string> baseDoctors { get; set; }
    }
}
