/*
 * Request for the consultation doctor list, combining preWay, the tcm flag and a list of
 * department ids on top of TokenIdParam.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    // 请求——获取医生列表（问诊）
    [DataContract]
    public class getPsychiatryDoctorsParam : TokenIdParam
    {
        /// <summary>
        /// 需要获取的医生职称列表
        /// </summary>
        [DataMember]
        public int preWay { get; set; }

        /// <summary>
        /// 是否获取中医医生 0 否 1 是 （默认0）
        /// </summary>
        [DataMember]
        public int tcm { get; set; }

        [DataMember]
        public List<long> dpmtIds { get; set; }
    }
}
