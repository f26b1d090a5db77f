namespace LORVETRO.Trade.YiBaoService.Entries
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    //URL :/doctor/getYibaoHospitalDoctors
    //请求方式：POST
    //请求头：
    //{
    //    token:xxx
    //}
    //请求体(JSON）：
    //{
    //    "online":1,
    //    "storeId":1462,
    //    "tcm":1,
    //    "diagCodeList":[],
    //    "titleIds":[1,2]
    //}

    [DataContract]
    public class getYibaoHospitalDoctorsParam : TokenIdParam
    {
        /// <summary>
        /// 是否为线上用药
        /// 0-线下，1-线上
        /// </summary>
        [DataMember(Name = "online")]
        public int online { get; set; }

        /// <summary>
        /// 门店id
        /// </summary>
        [DataMember(Name = "storeId")]
        public long storeId { get; set; }

        /// <summary>
        /// 是否中药
        /// 0-西药，1-中药
        /// </summary>
        [DataMember(Name = "tcm")]
        public int tcm { get; set; }

        [DataMember(Name = "platform")]
        public int platform { get; set; }

        /// <summary>
        /// 疾病诊断code列表，可以传疾病四级原有code列表
        /// </summary>
        [DataMember(Name = "diagCodeList")]
        public List<string> diagCodeList { get; set; }

        /// <summary>
        /// 职称列表，如：[1,2] 默认为[1,2]。1：医师；2：执业药师
        /// </summary>
        [DataMember(Name = "titleIds")]
        public List<long> titleIds { get; set; }
    }
}
