/*
 * Response to the consultation doctor list request, carrying only a list of long department ids.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——获取医生列表（问诊）
    [DataContract]
    public class GetDoctorData
    {
        [DataMember]
        public List<long> dpmtIdList { get; set; }
    }
}
