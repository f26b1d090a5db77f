using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /*
{
    "resultCode": 100,
	"message": "请求成功",
	"result": [{
        "id": "主键id",
		"prdrName": "医生姓名",
		"drugSpec": "规格",
		"medcEndtime": "",
		"drugApprNumber": "批准文号",
		"drugDosform": "剂型",
		"drugGenname": "通用名",
		"otc": "处方类别",
		"dosage": "剂量",
		"medcDays": "",
		"drugDosunt": "剂量单位",
		"drugCnt": "用药数量",
		"medcBegintime": "",
		"sinDosunt": "",
		"sinDoscnt": "",
		"usedFrquName": "",
		"drugTotlcnt": "",
		"medcWayDscr": ""
}]
}
     */
    [DataContract]
    public class YibaoPresDrug
    {
        /// <summary>
        /// 主键id
        /// </summary>
        [DataMember(Name = "id")]
        public long id { get; set; }

        [DataMember(Name = "medcEndtime")]
        public string medcEndtime { get; set; }

        [DataMember(Name = "medcBegintime")]
        public string medcBegintime { get; set; }

        [DataMember(Name = "medcWayDscr")]
        public string medcWayDscr { get; set; }

        [DataMember(Name = "prdrName")]
        public string prdrName { get; set; }

        /// <summary>
        /// 药品规格
        /// </summary>
        [DataMember(Name = "drugSpec")]
        public string drugSpec { get; set; }

        /// <summary>
        /// 药品批准文号
        /// </summary>
        [DataMember(Name = "drugApprNumber")]
        public string drugApprNumber { get; set; }

        /// <summary>
        /// 药品剂型
        /// </summary>
        [DataMember(Name = "drugDosform")]
        public string drugDosform { get; set; }

        /// <summary>
        /// 药品通用名
        /// </summary>
        [DataMember(Name = "drugGenname")]
        public string drugGenname { get; set; }

        [DataMember(Name = "otc")]
        public bool? otc { get; set; }

        /// <summary>
        /// 用药剂量
        /// </summary>
        [DataMember(Name = "dosage")]
        public string dosage { get; set; }

        [DataMember(Name = "medcDays")]
        public string medcDays { get; set; }

        [DataMember(Name = "drugDosunt")]
        public string drugDosunt { get; set; }

        /// <summary>
        /// 药品数量
        /// </summary>
        [DataMember(Name = "drugCnt")]
        public string drugCnt { get; set; }

        [DataMember(Name = "sinDosunt")]
        public string sinDosunt { get; set; }

        /// <summary>
        /// 每次数量
        /// </summary>
        [DataMember(Name = "sinDoscnt")]
        public string sinDoscnt { get; set; }

        [DataMember(Name = "usedFrquName")]
        public string usedFrquName { get; set; }

        [DataMember(Name = "drugTotlcnt")]
        public string drugTotlcnt { get; set; }
    }
}
