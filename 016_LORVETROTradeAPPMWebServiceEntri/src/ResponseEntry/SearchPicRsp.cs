/*
 * Response for a prescription picture lookup, with URL, reason, status, pharmacist info and a list
 * of per-pharmacist CA types held in PharmCaInfo.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——获取处方图片
    [DataContract]
    public class SearchPicRsp
    {
        [DataMember]
        public string url { get; set; }

        [DataMember]
        public string reason { get; set; }

        [DataMember]
        public string optionPharms { get; set; }

        /// <summary>
        /// Starts at -1, so an unset status differs from 0.
        /// </summary>
        [DataMember]
        public int status { get; set; } = -1;

        [DataMember]
        public bool zycf { get; set; }

        /// <summary>
        /// busiId and code lack DataMember, so data-contract serialization skips them and they hold
        /// only values set in code.
        /// </summary>
        public long busiId { get; set; }
        public string code { get; set; }

        ///<summary>
        /// ca类型     0： e证  1:  杏雨  2：方正
        /// </summary>
        [DataMember]
        public string mCAType { get; set; }

        [DataMember]
        public List<PharmCaInfo> pharmCaList { get; set; }
    }

    [DataContract]
    public class PharmCaInfo
    {
        [DataMember]
        public string account;

        [DataMember]
        public string mCAType;
    }
}
