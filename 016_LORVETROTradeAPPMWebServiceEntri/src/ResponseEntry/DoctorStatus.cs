/*
 * Per-doctor status entry from the service, holding account, online status, queue, title, weight
 * values, hospital id and department ids stored as strings. getDpmtIds converts those string
 * department ids into a List<long>, the form the request types use for dpmtIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    /// <summary>
    /// 医生状态(对应c#端 APPMCachData.Doctors.DoctorStatus)
    /// </summary>
    [DataContract]
    public class DoctorStatus
    {
        /// <summary>
        /// 返回专科医生账号
        /// </summary>
        [DataMember]
        public string account { set; get; }

        /// <summary>
        /// 医生状态：2在线问诊，1仅电话问诊，0不在线
        /// </summary>
        [DataMember]
        public int status { get; set; }

        /// <summary>
        /// “0”表排队指数大。
        /// </summary>
        [DataMember]
        public int queue { get; set; }

        [DataMember]
        public string title { get; set; }

        /// <summary>
        /// 医生权值(key)
        /// </summary>
        [DataMember]
        public string weight { get; set; }

        /// <summary>
        /// 医生权值(value)
        /// </summary>
        [DataMember]
        public string groupWeight { get; set; }

        /// <summary>
        /// 医生拥有科室列表
        /// </summary>
        [DataMember]
        public List<string> dpmtIdList { get; set; }

        /// <summary>
        /// 是否用科室ID查询
        /// </summary>
        [DataMember]
        public bool isUseDpmtId { get; set; }

        [DataMember]
        /// <summary>
        /// 医保医院ID (医生对应医保使用医院id)
        /// </summary>
        public string ybHospitalId { get; set; }

        /// <summary>
        /// Returns null when dpmtIdList is null or empty, or if anything throws. Otherwise it keeps
        /// only entries that are non-empty and parse as long, then parses them. Example: ["3", "",
        /// "x", "12"] gives [3, 12], while ["x"] gives an empty list rather than null, so callers
        /// must handle both results.
        /// </summary>
        public List<long> getDpmtIds()
        {
            try {
                if (dpmtIdList == null || dpmtIdList.Count == 0) {
                    return null;
                }
                return dpmtIdList.Where(s => {
                    if (string.IsNullOrEmpty(s)) {
                        return false;
                    }
                    long dpmtIdOut;
                    return long.TryParse(s, out dpmtIdOut);
                }).Select(s => {
                    return long.Parse(s);
                }).ToList();
            } catch (Exception) {
                return null;
            }
        }
    }
}
