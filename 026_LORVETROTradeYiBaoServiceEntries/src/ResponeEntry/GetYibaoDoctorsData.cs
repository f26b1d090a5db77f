namespace LORVETRO.Trade.YiBaoService.Entries.ResponeEntry
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    /*
{
    "resultCode": 100,
	"message": "请求成功",
	"result": {
        "fixmedinsCode": "",
		"doctors": [{
            "account": "doctor01",
			"status": 1,
			"queue": "0",
			"weight": "3",
			"groupWeight": "1",
			"regNo": "",
			"profession": "执业助理医师",
			"deptName": "内科",
			"level": "一级",
			"sex": "男",
			"profile": "医师简介",
			"identityCard": "",
			"avatar": "",
			"type": "1",
			"drSignPic": ""
		}]
}
}
     */
    [DataContract]
    public class GetYibaoDoctorsData
    {
        /// <summary>
        /// 固定医疗机构医药机构代码
        /// </summary>
        [DataMember(Name = "fixmedinsCode")]
        public string fixmedinsCode { get; set; }

        /// <summary>
        /// 医师数据
        /// </summary>
        [DataMember(Name = "doctors")]
        public List<YiBaoDoctor> doctors { get; set; }
    }
}
