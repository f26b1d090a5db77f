/*
 * Defines the request bodies sent for consultations: a generic ConsultJsonReq<T> whose busiData
 * member carries the part that differs between consultation kinds, and two small bodies holding a
 * ticket number and a video flag. Every member of ConsultJsonReq<T> carries DataMember except
 * mSecInsuranceType, which data-contract serialization therefore passes over. Three members start
 * with set values: subBusiType and cardType at -1 and isPersonalHealthCare at "0". A request that
 * never touches them still sends those values, and every other unset member goes out as 0, 0.0 or
 * null for its type.
 */
using System.Collections.Generic;

namespace DradaRio.Business
{
	/// <summary>
	/// T has no constraint, so any data-contract type can be the payload; for example
	/// ConsultJsonReq&lt;MedicarePrescriptionBusiData&gt; sends the inherited customer info fields
	/// and caseInfo inside busiData, while every other member keeps the same name.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    public class ConsultJsonReq<T>
	{
        /// <summary>
        /// 业务类型
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int busiType
        {
            // An int, so leaving it unset sends 0, which cannot be told apart from an explicit 0.
            get;
            set;
        }

        /// <summary>
        /// 问诊ID
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ftId
        {
            get;
            set;
        }

        /// <summary>
        /// td消费门诊类型
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long busiId
        {
            get;
            set;
        }

        /// <summary>
        /// 否 儿科问诊指定的科室ID
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long dept_id
        {
            // Same name and type as the only member of ConsultBusiRequestJson, so both bodies
            // write this ID under the key dept_id.
            get;
            set;
        }

        /// <summary>
        /// 是否覆盖固定医生,0:取配置项,1：覆盖，2：不覆盖，3：混合使用
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int isCover
        {
            // DoctorDmn keeps its own iscover, filled from callback data; nothing in this class
            // reads that value, so a caller has to copy it across.
            get;
            set;
        }

        /// <summary>
        /// 标识学科id
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<string> dpmtIds
        {
            // A list of strings, while DoctorDmn.dpmtIds holds longs, so IDs taken from there must
            // be converted before they go here, for example 12 to "12".
            get;
            set;
        }

        /// <summary>
        /// 是 客户姓名
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string custName
        {
            get;
            set;
        }

        /// <summary>
        /// 身份证
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IDCardNo
        {
            get;
            set;
        }

        /// <summary>
        /// 社保卡
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SSCardNo
        {
            get;
            set;
        }

        /// <summary>
        /// 电子医保卡
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ElectronicCardNo
        {
            get;
            set;
        }

        /// <summary>
        /// 卡照片路劲
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string cardPicUrl
        {
            get;
            set;
        }

        /// <summary>
        /// 性别
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string sex
        {
            get;
            set;
        }

        /// <summary>
        /// 年龄
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int age
        {
            get;
            set;
        }

        /// <summary>
        /// 孕期
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string custMonth
        {
            // A string here, while the QuickPrescriptionCustomInfo payload has its own custMonth
            // as a double; the two are separate values in the JSON and nothing converts one into
            // the other.
            get;
            set;
        }

        /// <summary>
        /// 体重
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public double weight
        {
            get;
            set;
        }

        /// <summary>
        /// sp 「1」如果是毕业生则接收一个参数，传 distransfer: 1, 其他传0
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int distransfer
        {
            get;
            set;
        }

        /// <summary>
        /// 业务类型区分：需确认是否必填。档业务类型为1时，一个字符串 classifyId 标识
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Dictionary<string, string> storeConfigDic
        {
            // Null unless set; keys and values are both strings, so any numeric setting must be
            // written as text.
            get;
            set;
        }

        /// <summary>
        /// 各个问诊业务不同的数据
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public T busiData
        {
            // Null for a reference-type T unless set; T alone fixes the shape this member takes
            // when serialized.
            get;
            set;
        }

        /// <summary>
        /// 疾病分类ID
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string diseaseClassifyId
        {
            get;
            set;
        }

        /// <summary>
        /// 处方类型
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int prescriptionAuditType
        {
            get;
            set;
        }

        /// <summary>
        /// 电话
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string phoneNo
        {
            get;
            set;
        }

        /// <summary>
        /// 医保类型
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int mInsuranceType
        {
            get;
            set;
        }

        /// <summary>
        /// 第二医保类型
        /// </summary>
        public int mSecInsuranceType
        {
            // With no DataMember, this value lives only on the object and is not written or read
            // with the rest of the request, unlike mInsuranceType above.
            get;
            set;
        }

        /// <summary>
        /// 微信端传时是JSON
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string wxToDoctorWorkstationJson
        {
            get;
            set;
        }
        /// <summary>
        ///提供是否是常规处方的标识:1:常规处方，0:非常规处方
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string isCommonDrug
        {
            // This flag and the next are strings holding "1" or "0", so they serialize as quoted
            // text, while int flags such as isPCFamilyDoctBusi and isUseSDKasDoctor serialize as
            // bare numbers.
            get;
            set;
        }

        /// <summary>
        /// 提供参数表标识学科是常规医保处方的标识:1：常规医保处方，0：非常规医保处方
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string isMedicalInsuranceCommonDrug
        {
            get;
            set;
        }

        /// <summary>
        /// 学科是常规药品标识为1时提供：商品类别：x最多30个字符
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string commonDrugChainId
        {
            get;
            set;
        }

        /// <summary>
        /// 标识学科是常规药品是医保药品标识为1时提供：：药品类别20个字符
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string virtualMedicalInsuranceChainId
        {
            get;
            set;
        }

        /// <summary>
        /// 标识是否是pc家庭医生
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int isPCFamilyDoctBusi
        {
            get;
            set;
        }

        /// <summary>
        /// 家庭医生服务区域
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<string> regionId
        {
            get;
            set;
        }
        /// <summary>
        /// // 药品购药方式药品购药方式：1享惠方式，2零售方式
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int drugType
        {
            get;
            set;
        }

        /// <summary>
        /// 订单模式传，1优惠处方（快速转2零售自主缴费），2快速转缴费模式下单
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int busiWeight
        {
            get;
            set;
        }

        /// <summary>
        /// MAC地址，用于结算时做黑名单或禁止使用时拦截（易保接口定义参数）
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string mac
        {
            get;
            set;
        }
        /// <summary>
        /// 易保需要额外的特殊字段（当易保请求使用时必需提供）
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public YiBaoTerminalData yiBaoData
        {
            // Stays null unless a caller fills it, so requests that do not use this path leave it
            // null.
            get;
            set;
        }
        /// <summary>
        /// 是否使用sdk作为医生发起问诊（0 否，1 是）
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int isUseSDKasDoctor
        {
            get;
            set;
        }
        /// <summary>
        /// 诊断日期，由 his 传递，若有值则需要保存
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string diagnosisDate
        {
            get;
            set;
        }

        /// <summary>
        /// 标识自增继续开方问诊传：：preDiagAdd
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string presType
        {
            get;
            set;
        }

        /// <summary>
        /// 是否使用科室id,默认一般用部门：1 使用：0或空不使用
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string isUseDpmtId
        {
            // A string flag where both "0" and an empty value mean not used, so checks must treat
            // null, "" and "0" alike.
            get;
            set;
        }

        /// <summary>
        /// 小组医生账号
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string groupDoctors
        {
            get;
            set;
        }

        /// <summary>
        /// 问诊开方业务类型：1指定业务类型：：2开药业务类型：：3预开方问诊业务类型:4精神专科
        /// × 预开方问诊需要 status "/PreDiagAddStatus"（APPM业务结果响应码/服务状态变更通知）
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int subBusiType { get; set; } = -1;

        /// <summary>
        /// 指定科室医生列表
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<SyreTia.DataDefine.Entity.DoctorData> doctors
        {
            // Null unless set; holds full doctor entries, whereas baseDoctors below holds only
            // strings.
            get;
            set;
        }

        /// <summary>
        /// 基层医生列表
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public List<string> baseDoctors
        {
            get;
            set;
        }

        /// <summary>
        /// 部门业务类型
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int dpmtBusiType
        {
            get;
            set;
        }

        /// <summary>
        /// 证件类型：默认为-1
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int cardType { get; set; } = -1;
        /// <summary>
        /// 易保时传自费医院医保编码
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ybHospitalId { get; set; }
        /// <summary>
        /// 给APPM传递是否个人医保参保 0否 1是
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string isPersonalHealthCare { get; set; } = "0";
	}
	
	/// <summary>
	/// Request body with one long ticket number; left unset it sends 0.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()] 
    public class FamousDoctorReq
	{
		[System.Runtime.Serialization.DataMemberAttribute()]
        public long TicketID{get;set;}
    }

    [System.Runtime.Serialization.DataContractAttribute()] 
    public class ReviewPrescriptionReq
	{
		/// <summary>
		/// A bool that defaults to false, so a body built without setting it sends false.
		/// </summary>
		[System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOpenVideo
		{
            get;
            set;
        }
    }
}
