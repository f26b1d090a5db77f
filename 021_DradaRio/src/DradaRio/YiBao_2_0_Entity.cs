using System.Collections.Generic;
using SyreTia.DataDefine.Entity.Diagnosis;
using SyreTia.DataDefine.Entity.Dosage;

namespace DradaRio
{
    /// <summary>
    /// 江苏医保使用(2.0)
    /// </summary>
    public class JiangSuMedicalInsuranceData<T>:WeChatCallBackBusinessDataBase<T>
    {
        /// <summary>
        /// 病历信息
        /// </summary>
        public CaseInfo caseInfo { get; set; }
        /// <summary>
        /// 诊断信息
        /// </summary>
        public List<WxDiagData> wxDiags { get; set; }
        /// <summary>
        /// 险种编号
        /// </summary>
        public string insuPlcNo { get; set; }
        /// <summary>
        /// 医保卡号
        /// </summary>
        public string psnNo { get; set; }
        /// <summary>
        /// 诊断日期
        /// </summary>
        public string diagnosisDate { get; set; }
        /// <summary>
        /// 就诊影响案件序号
        /// </summary>
        public string patnBusiNo { get; set; }
        /// <summary>
        /// 门诊号
        /// </summary>
        public string iptOtpNo { get; set; }
        /// <summary>
        /// 门诊就诊日期时间
        /// </summary>
        public string mdtrtTime { get; set; }
        /// <summary>
        /// admSn-->发通知返回
        /// </summary>
        public string randomBusiId { get; set; }
        /// <summary>
        /// thirdBusiId -->null
        /// </summary>
        public string thirdBusiId { get; set; }
        /// <summary>
        /// 医疗类别
        /// </summary>
        public string yltclb { get; set; }
        public string jgbh { get; set; }
    }
    public class JiangSuMedicalInsuranceDrug
    {
        /// <summary>
        /// 药品id
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 药品名...
        /// </summary>
        public string commonName { get; set; }
        /// <summary>
        /// 数量...
        /// </summary>
        public double count { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string drugUnit { get; set; }
        /// <summary>
        /// 批准文号
        /// </summary>
        public string apprNumber { get; set; }
        /// <summary>
        /// 大处方外配处方 0为外配  1为大处方
        /// </summary>
        public int otc { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string spec { get; set; }
        /// <summary>
        /// 输液
        /// </summary>
        public bool inputShow { get; set; }
        /// <summary>
        /// 该属性，供client操作处方时保存用药属性等
        /// </summary>
        public WxWesternDosage westernDosage { get; set; }
        /// <summary>
        /// 该药品的备注信息，不受处方备注信息控制
        /// </summary>
        public string drugNote { get; set; }
    }
    public class CaseInfo
    {
        /// <summary>
        /// 病历id
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// 病历名称
        /// </summary>
        public string caseName { get; set; }
        /// <summary>
        /// 病历图片
        /// </summary>
        public List<string> casePic { get; set; }
        /// <summary>
        /// 病历类型
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 医保处方Id
        /// </summary>
        public string presId { get; set; }
    }
}
