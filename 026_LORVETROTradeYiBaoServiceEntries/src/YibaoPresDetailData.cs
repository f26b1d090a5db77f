using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /*
{
    "resultCode": 100,
	"message": "请求成功",
	"result": {
        "presId": "1870708123999203328",
		"avatar": "患者头像图片完整路径",
		"mdtrtTime": "就诊时门诊就诊时间",
		"patnName": "张三",
		"patnAge": 23,
		"gend": "男",
		"prscTime": "开方时间",
		"syptmFlag": "1--有症状，电子处方2--无症状病，电子处方",
		"rxUploadStas": "状态",//没有退回重开
		"pharChkOpnn": "审核备注",//没有退回提交时添加的备注
		"rxDosunt": "",
		"pharName": "审核药师姓名",
		"pharProfttlName": "",
		"rxFrquName": "",
		"algsHis": "过敏史",
		"rxUsedWayName": "",
		"diseName": "",
		"rxUsedWayCode": "",
		"valiEndTime": "处方有效期",
		"drChkOpnn": "医师备注",
		"prscDeptName": "开方科室",
		"presUrl": "",
		"maindiagCode": "",
		"patnHgt": "身高",
		"drProfttlName": "",
		"pdfUrl": "pdf地址",
		"rxDrugCnt": "药品种类",
		"pharChkStasCode": "审核状态（0待审核 1已审核通过 2已审核不通过） ",
		"rxDrordDscr": "",
		"patnWt": "体重",
		"birthdate": "出生日期",
		"diseCondDscr": "",
		"rxFrquCode": "",
		"prscDrName": "开方医生",
		"chainDosage": "",
		"valiDays": "医生有效期开药天数",
		"pharDeptName": "",
		"maindiagName": "",
		"pharChkTime": "审核时间",
		"symptom": "",
		"drChkStasCode": "",
		"certno": "",
		"rxDoscnt": "药品总数"
}
}
     */
    [DataContract]
    public class YibaoPresDetailData
    {
        /// <summary>
        /// 处方ID
        /// </summary>
        [DataMember(Name = "presId")]
        public string presId { get; set; }

        /// <summary>
        /// 患者头像
        /// </summary>
        [DataMember(Name = "avatar")]
        public string avatar { get; set; }

        /// <summary>
        /// 就诊时门诊就诊时间
        /// </summary>
        [DataMember(Name = "mdtrtTime")]
        public string mdtrtTime { get; set; }

        /// <summary>
        /// 患者姓名
        /// </summary>
        [DataMember(Name = "patnName")]
        public string patnName { get; set; }

        /// <summary>
        /// 患者年龄
        /// </summary>
        [DataMember(Name = "patnAge")]
        public string patnAge { get; set; }

        /// <summary>
        /// 患者性别
        /// </summary>
        [DataMember(Name = "gend")]
        public string gend { get; set; }

        /// <summary>
        /// 开方时间
        /// </summary>
        [DataMember(Name = "prscTime")]
        public string prscTime { get; set; }

        /// <summary>
        /// 1--有症状，电子处方2--无症状病，电子处方
        /// </summary>
        [DataMember(Name = "syptmFlag")]
        public string syptmFlag { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember(Name = "rxUploadStas")]
        public string rxUploadStas { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [DataMember(Name = "rxUploadStasStr")]
        public string rxUploadStasStr { get; set; }

        [DataMember(Name = "errorResult")]
        public string errorResult { get; set; }

        [IgnoreDataMember]
        public YibaoErrorResult yibaoError { get; set; }

        /// <summary>
        /// 审核备注
        /// </summary>
        [DataMember(Name = "pharChkOpnn")]
        public string pharChkOpnn { get; set; }

        [DataMember(Name = "rxDosunt")]
        public string rxDosunt { get; set; }

        /// <summary>
        /// 审核药师姓名
        /// </summary>
        [DataMember(Name = "pharName")]
        public string pharName { get; set; }

        /// <summary>
        /// 审核药师职称
        /// </summary>
        [DataMember(Name = "pharProfttlName")]
        public string pharProfttlName { get; set; }

        [DataMember(Name = "rxFrquName")]
        public string rxFrquName { get; set; }

        /// <summary>
        /// 过敏史
        /// </summary>
        [DataMember(Name = "algsHis")]
        public string algsHis { get; set; }

        [DataMember(Name = "rxUsedWayName")]
        public string rxUsedWayName { get; set; }

        [DataMember(Name = "diseName")]
        public string diseName { get; set; }

        [DataMember(Name = "rxUsedWayCode")]
        public string rxUsedWayCode { get; set; }

        /// <summary>
        /// 处方有效期
        /// </summary>
        [DataMember(Name = "valiEndTime")]
        public string valiEndTime { get; set; }

        /// <summary>
        /// 医生备注
        /// </summary>
        [DataMember(Name = "drChkOpnn")]
        public string drChkOpnn { get; set; }

        /// <summary>
        /// 开方科室
        /// </summary>
        [DataMember(Name = "prscDeptName")]
        public string prscDeptName { get; set; }

        /// <summary>
        /// 处方URL
        /// </summary>
        [DataMember(Name = "presUrl")]
        public string presUrl { get; set; }

        [DataMember(Name = "maindiagCode")]
        public string maindiagCode { get; set; }

        /// <summary>
        /// 身高
        /// </summary>
        [DataMember(Name = "patnHgt")]
        public string patnHgt { get; set; }

        /// <summary>
        /// 医生职称
        /// </summary>
        [DataMember(Name = "drProfttlName")]
        public string drProfttlName { get; set; }

        /// <summary>
        /// pdf地址
        /// </summary>
        [DataMember(Name = "pdfUrl")]
        public string pdfUrl { get; set; }

        /// <summary>
        /// 药品种类
        /// </summary>
        [DataMember(Name = "rxDrugCnt")]
        public string rxDrugCnt { get; set; }

        /// <summary>
        /// 审核状态（0待审核 1已审核通过 2已审核不通过）
        /// </summary>
        [DataMember(Name = "pharChkStasCode")]
        public string pharChkStasCode { get; set; }

        /// <summary>
        /// 审核状态（0待审核 1已审核通过 2已审核不通过）
        /// </summary>
        public string pharChkStasTitle
        {
            get
            {
                if (drChkStasCode == "0")
                {
                    return "待开方";
                }
                if (drChkStasCode == "2")
                {
                    return "已拒方";
                }
                if (drChkStasCode == "1")
                {
                    if (pharChkStasCode == "0")
                    {
                        if (rxUploadStas == "10")
                        {
                            return "无需审方";
                        }

                        return "待审核";
                    }
                    if (pharChkStasCode == "1")
                    {
                        return "已通过";
                    }
                    if (pharChkStasCode == "2")
                    {
                        return "不通过";
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// 医嘱
        /// </summary>
        [DataMember(Name = "rxDrordDscr")]
        public string rxDrordDscr { get; set; }

        /// <summary>
        /// 体重
        /// </summary>
        [DataMember(Name = "patnWt")]
        public string patnWt { get; set; }

        /// <summary>
        /// 出生日期
        /// </summary>
        [DataMember(Name = "birthdate")]
        public string birthdate { get; set; }

        [DataMember(Name = "diseCondDscr")]
        public string diseCondDscr { get; set; }

        [DataMember(Name = "rxFrquCode")]
        public string rxFrquCode { get; set; }

        /// <summary>
        /// 开方医生name
        /// </summary>
        [DataMember(Name = "prscDrName")]
        public string prscDrName { get; set; }

        [DataMember(Name = "chainDosage")]
        public string chainDosage { get; set; }

        /// <summary>
        /// 医生有效期开药天数
        /// </summary>
        [DataMember(Name = "valiDays")]
        public string valiDays { get; set; }

        [DataMember(Name = "pharDeptName")]
        public string pharDeptName { get; set; }

        [DataMember(Name = "maindiagName")]
        public string maindiagName { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        [DataMember(Name = "pharChkTime")]
        public string pharChkTime { get; set; }

        [DataMember(Name = "symptom")]
        public string symptom { get; set; }

        /// <summary>
        /// 医生开方状态Code
        /// </summary>
        [DataMember(Name = "drChkStasCode")]
        public string drChkStasCode { get; set; }

        [DataMember(Name = "certno")]
        public string certno { get; set; }

        /// <summary>
        /// 药品总数
        /// </summary>
        [DataMember(Name = "rxDoscnt")]
        public string rxDoscnt { get; set; }
    }
}
