/*
 * Deserialization shapes for the prescription list query: YibaoPresListData is the inner result
 * object of the sample reply, holding the total count and one page of YibaoPres rows. Each
 * YibaoPres field maps one JSON key by its DataMember name, and most are kept as strings whatever
 * the sample shows; rxUploadStas and hospitalId are ints. Two members stay outside the contract.
 * yibaoError is null after deserialization until code assigns it, and pharChkStasTitle is a
 * read-only label computed on each read from the doctor status, pharmacist status and upload
 * status.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /// <summary>
    /// {
    /// "resultCode": 100,
    /// "message": "请求成功",
    /// "result": {
    ///     "result": [
    ///         {
    ///             "rxUploadStasStr":"上传状态（例如：上传、未上传）",
    ///             "rxUploadStas":10,
    ///             "errorResult":null,
    ///             "maindiagCode":"主诊断名称",
    ///             "chainDosage":"连锁门店名称",
    ///             "pharChkOpnn":"处方意见",
    ///             "symptom":"主诉",
    ///             "patnWt":"患者体重",
    ///             "rxDosunt":"剂量",
    ///             "drChkOpnn":"医生意见",
    ///             "valiDays":"有效期",
    ///             "pharName":"审核药师姓名",
    ///             "diseName":"疾病名称",
    ///             "presUrl":"处方图片",
    ///             "rxFrquCode":"",
    ///             "mdtrtTime":"就诊时间",
    ///             "pharChkTime":"审核时间",
    ///             "rxUsedWayCode":"用药频次代码（1-QD，2-BID）",
    ///             "rxDrordDscr":"备注",
    ///             "prscTime":"开药时间",
    ///             "pdfUrl":"pdf地址",
    ///             "maindiagName":"主诊断名称",
    ///             "prscDrName":"医生姓名",
    ///             "pharDeptName":"审核药师科室名称",
    ///             "presId":"电子处方id：1350093364151455744",
    ///             "birthdate":"出生日期",
    ///             "rxFrquName":"疾病",
    ///             "patnHgt":"患者身高",
    ///             "patnName":"姓名",
    ///             "pharChkStasCode":"0待审核1已审核通过2已审核不通过",
    ///             "algsHis":"过敏史",
    ///             "gend":"1-男性2-女性",
    ///             "valiEndTime":"有效期结束日期",
    ///             "patnAge":"28",
    ///             "syptmFlag":"1有症状2无症状",
    ///             "rxDoscnt":"剂量 ",
    ///             "drProfttlName":"医生职称",
    ///             "rxDrugCnt":"1",
    ///             "prscDeptName":"开方科室名称",
    ///             "diseCondDscr":"疾病",
    ///             "certno":"身份证",
    ///             "pharProfttlName":"药师职称",
    ///             "rxUsedWayName":"用药方式",
    ///             "drChkStasCode":"0待开方1已开方 2已拒方",
    ///             "presTypeCode":"处方类型编码：1门诊处方2普通门诊处方（省城医保普通门诊处方）3特药处方（省城医保普通门诊特药处方）4慢特病处方（省城医保门诊慢特处方）"
    ///         }
    ///     ],
    ///     "num": 1
    /// }
    /// }
    /// </summary>
    [DataContract]
    public class YibaoPresListData
    {
        /// <summary>
        /// 处方总数量
        /// </summary>
        [DataMember(Name = "num")]
        public int num { get; set; }

        /// <summary>
        /// One page of prescriptions. The sample nests this list under result inside the outer
        /// result, so this class is what the reply's outer result field holds. num counts all
        /// matches, so num 45 with rows 20 gives at most 20 entries here.
        /// </summary>
        [DataMember(Name = "result")]
        public List<YibaoPres> result { get; set; }
    }

    /// <summary>
    /// One prescription row of the list. YibaoPresDetailData has nearly the same fields and the
    /// same status-label logic, so keeping the two alike means editing both.
    /// </summary>
    [DataContract]
    public class YibaoPres
    {
        /// <summary>
        /// 上传状态（例如：上传、未上传）
        /// </summary>
        [DataMember(Name = "rxUploadStasStr")]
        public string rxUploadStasStr { get; set; }

        /// <summary>
        /// An int here, so the status label compares it with the number 10; YibaoPresDetailData
        /// keeps the same key as a string and compares it with "10".
        /// </summary>
        [DataMember(Name = "rxUploadStas")]
        public int rxUploadStas { get; set; }

        /// <summary>
        /// Error text as the server sends it; the sample shows it as null when there is no error.
        /// </summary>
        [DataMember(Name = "errorResult")]
        public string errorResult { get; set; }

        /// <summary>
        /// Not part of the contract, so deserialization leaves it null; once code assigns it, its
        /// errorMsg picks message or msg.
        /// </summary>
        [IgnoreDataMember]
        public YibaoErrorResult yibaoError { get; set; }

        [DataMember(Name = "maindiagCode")]
        public string maindiagCode { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [DataMember(Name = "chainDosage")]
        public string chainDosage { get; set; }

        /// <summary>
        /// 处方意见
        /// </summary>
        [DataMember(Name = "pharChkOpnn")]
        public string pharChkOpnn { get; set; }

        /// <summary>
        /// 主诉
        /// </summary>
        [DataMember(Name = "symptom")]
        public string symptom { get; set; }

        /// <summary>
        /// 患者体重
        /// </summary>
        [DataMember(Name = "patnWt")]
        public string patnWt { get; set; }

        [DataMember(Name = "rxDosunt")]
        public string rxDosunt { get; set; }

        /// <summary>
        /// 医生意见
        /// </summary>
        [DataMember(Name = "drChkOpnn")]
        public string drChkOpnn { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [DataMember(Name = "valiDays")]
        public string valiDays { get; set; }

        /// <summary>
        /// 审核药师名称
        /// </summary>
        [DataMember(Name = "pharName")]
        public string pharName { get; set; }

        /// <summary>
        /// 诊断名称
        /// </summary>
        [DataMember(Name = "diseName")]
        public string diseName { get; set; }

        /// <summary>
        /// The sample describes this as the prescription image, separate from the pdfUrl document
        /// address.
        /// </summary>
        [DataMember(Name = "presUrl")]
        public string presUrl { get; set; }

        [DataMember(Name = "rxFrquCode")]
        public string rxFrquCode { get; set; }

        /// <summary>
        /// 就诊时间
        /// </summary>
        [DataMember(Name = "mdtrtTime")]
        public string mdtrtTime { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        [DataMember(Name = "pharChkTime")]
        public string pharChkTime { get; set; }

        /// <summary>
        /// 用药频次代码（1-QD，2-BID）
        /// </summary>
        [DataMember(Name = "rxUsedWayCode")]
        public string rxUsedWayCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember(Name = "rxDrordDscr")]
        public string rxDrordDscr { get; set; }

        /// <summary>
        /// 开药时间
        /// </summary>
        [DataMember(Name = "prscTime")]
        public string prscTime { get; set; }

        /// <summary>
        /// pdf地址
        /// </summary>
        [DataMember(Name = "pdfUrl")]
        public string pdfUrl { get; set; }

        /// <summary>
        /// 主诊断名称
        /// </summary>
        [DataMember(Name = "maindiagName")]
        public string maindiagName { get; set; }

        /// <summary>
        /// 医生姓名
        /// </summary>
        [DataMember(Name = "prscDrName")]
        public string prscDrName { get; set; }

        /// <summary>
        /// 审核药师科室名称
        /// </summary>
        [DataMember(Name = "pharDeptName")]
        public string pharDeptName { get; set; }

        /// <summary>
        /// 电子处方id：1350093364151455744
        /// </summary>
        [DataMember(Name = "presId")]
        public string presId { get; set; }

        /// <summary>
        /// 出生日期
        /// </summary>
        [DataMember(Name = "birthdate")]
        public string birthdate { get; set; }

        /// <summary>
        /// 疾病
        /// </summary>
        [DataMember(Name = "rxFrquName")]
        public string rxFrquName { get; set; }

        /// <summary>
        /// 患者身高
        /// </summary>
        [DataMember(Name = "patnHgt")]
        public string patnHgt { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        [DataMember(Name = "patnName")]
        public string patnName { get; set; }

        /// <summary>
        /// 0待审核1已审核通过2已审核不通过
        /// </summary>
        [DataMember(Name = "pharChkStasCode")]
        public string pharChkStasCode { get; set; }

        /// <summary>
        /// 0待审核1已审核通过2已审核不通过
        /// </summary>
        public string pharChkStasTitle
        {
            // Has no DataMember attribute and no setter, so it is neither read from nor written to
            // JSON and is recomputed from three fields on every read.
            get
            {
                // Doctor status decides first: a rejected or not-yet-issued prescription gets its
                // label here whatever the pharmacist code says, e.g. drChkStasCode "2" with
                // pharChkStasCode "1" gives 已拒方.
                if (drChkStasCode == "0")
                {
                    return "待开方";
                }
                if (drChkStasCode == "2")
                {
                    return "已拒方";
                }
                // Only once the doctor code is "1" does the pharmacist code choose the label.
                if (drChkStasCode == "1")
                {
                    if (pharChkStasCode == "0")
                    {
                        // Upload status 10 overrides the waiting label: drChkStasCode "1",
                        // pharChkStasCode "0" and rxUploadStas 10 give 无需审方, while rxUploadStas 0
                        // gives 待审核.
                        if (rxUploadStas == 10)
                        {
                            return "无需审方";
                        }

                        return "待审核";
                    }
                    // Pharmacist codes "1" and "2" map to pass and fail only under doctor code
                    // "1"; with doctor code "0" the same values yield 待开方.
                    if (pharChkStasCode == "1")
                    {
                        return "已通过";
                    }
                    if (pharChkStasCode == "2")
                    {
                        return "不通过";
                    }
                }
                // Any other combination lands here, including null or unknown codes and a doctor
                // code of "1" with an unexpected pharmacist code. String == is ordinal and
                // null-safe, so " 1" or "01" also fall through to the empty label.
                return "";
            }
        }

        /// <summary>
        /// 过敏史
        /// </summary>
        [DataMember(Name = "algsHis")]
        public string algsHis { get; set; }

        /// <summary>
        /// 1-男性,2-女性
        /// </summary>
        [DataMember(Name = "gend")]
        public string gend { get; set; }

        /// <summary>
        /// 处方有效期结束时间
        /// </summary>
        [DataMember(Name = "valiEndTime")]
        public string valiEndTime { get; set; }

        /// <summary>
        /// 年龄
        /// </summary>
        [DataMember(Name = "patnAge")]
        public string patnAge { get; set; }

        /// <summary>
        /// 有无症状字段：1-有症状,2-无症状
        /// </summary>
        [DataMember(Name = "syptmFlag")]
        public string syptmFlag { get; set; }

        /// <summary>
        /// 药品总数
        /// </summary>
        [DataMember(Name = "rxDoscnt")]
        public string rxDoscnt { get; set; }

        /// <summary>
        /// 医生职称
        /// </summary>
        [DataMember(Name = "drProfttlName")]
        public string drProfttlName { get; set; }

        /// <summary>
        /// 药品种类
        /// </summary>
        [DataMember(Name = "rxDrugCnt")]
        public string rxDrugCnt { get; set; }

        /// <summary>
        /// 开方科室
        /// </summary>
        [DataMember(Name = "prscDeptName")]
        public string prscDeptName { get; set; }

        /// <summary>
        /// 疾病说明
        /// </summary>
        [DataMember(Name = "diseCondDscr")]
        public string diseCondDscr { get; set; }

        /// <summary>
        /// 身份证
        /// </summary>
        [DataMember(Name = "certno")]
        public string certno { get; set; }

        /// <summary>
        /// 审核药师职称
        /// </summary>
        [DataMember(Name = "pharProfttlName")]
        public string pharProfttlName { get; set; }

        /// <summary>
        /// 用药方式
        /// </summary>
        [DataMember(Name = "rxUsedWayName")]
        public string rxUsedWayName { get; set; }

        /// <summary>
        /// 0待开方1已开方 2已拒方
        /// </summary>
        [DataMember(Name = "drChkStasCode")]
        public string drChkStasCode { get; set; }

        /// <summary>
        /// 处方类型编码：
        /// (省城医保门诊处方)：1
        /// (省城居民门特医保处方)：2
        /// (普通门诊特药处方)：3
        /// (慢特病处方)：4
        /// </summary>
        [DataMember(Name = "presTypeCode")]
        public string presTypeCode { get; set; }

        /// <summary>
        /// An int, the same type as hospitalId in GetYbHospitalPharmParam, whereas YiBaoDoctor
        /// holds its hospitalId as a string.
        /// </summary>
        [DataMember(Name = "hospitalId")]
        public int hospitalId { get; set; }
    }
}
