/*
 * Data contracts for the detail of one consultation record. ConsultRecordDetail holds lists of
 * ConsultRecordDetailSubAuthPic and ConsultRecordDetailSubDrug entries.
 * GetStoreUnAuditRecipeCountData carries the single count for the store audit count request. The
 * only logic is one property alias and one default value, both in ConsultRecordDetail.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries
{
    // 响应——查询问诊记录明细
    [DataContract]
    public class ConsultRecordDetail
    {
        [DataMember]
        public List<ConsultRecordDetailSubAuthPic> authPics { get; set; } // 院内处方图片集合
        [DataMember]
        public string avatar { get; set; }
        [DataMember]
        public long busiId { get; set; } // 订单号
        [DataMember]
        public string certPic { get; set; }
        [DataMember]
        public string dpmtName { get; set; } // 科室名称
        [DataMember]
        public List<ConsultRecordDetailSubDrug> drugs { get; set; }
        [DataMember]
        public string evaluation { get; set; }
        /// <summary>
        /// Alias for type without a DataMember attribute: reading or writing DoctorType goes
        /// straight to the serialized type property, so the value travels only once, under the name
        /// type.
        /// </summary>
        public int DoctorType
        {
            get { return type; }
            set { type = value; }
        }
        [DataMember]
        public string pharmAcct { get; set; } // 药师帐号
        [DataMember]
        public string pharmName { get; set; } // 药师名称
        [DataMember]
        /// <summary>
        /// 订单类型	Integer	0普通，1E处方，2E问诊，3x健康咨询，4复诊，5预存方
        /// </summary>
        public int type { get; set; }

        [DataMember]
        public string title { get; set; } // 医师职称
        [DataMember]
        public string pharmAdvice { get; set; } // 药师药学建议
        [DataMember]
        public string symptom { get; set; }
        [DataMember]
        public string syptmFlag { get; set; }
        [DataMember]
        public string consultName { get; set; }
        [DataMember]
        public string dispenser { get; set; }
        [DataMember]
        public string checker { get; set; }
        /// <summary>
        /// A newly constructed instance holds 5.0 instead of 0, so a detail built in code without
        /// setting grade never reads as zero.
        /// </summary>
        [DataMember]
        public double grade { get; set; } = 5.0;
    }

    // 响应——查询问诊记录明细———院内处方图片
    [DataContract]
    public class ConsultRecordDetailSubAuthPic
    {
        [DataMember]
        public string auditStatus { get; set; } // 审核状态
        [DataMember]
        public string createTime { get; set; } // 创建时间
        [DataMember]
        public long picId { get; set; } // 图片Id
        [DataMember]
        public string picPath { get; set; } // 图片具体路径
        [DataMember]
        public string modifyPicPath { get; set; } // 处理过的图片路径
        [DataMember]
        public string auditReason { get; set; } // 不通过原因
        [DataMember]
        public long validateCode { get; set; } // 处方验证码
    }

    // 响应——查询问诊记录明细———药品
    [DataContract]
    public class ConsultRecordDetailSubDrug
    {
        [DataMember]
        public string drugCompay { get; set; } // 药厂
        [DataMember]
        public string drugName { get; set; } // 药品名称
        /// <summary>
        /// Stored as a double, so a quantity such as 1.5 is kept as sent rather than truncated.
        /// </summary>
        [DataMember]
        public double drugNum { get; set; } // 药品数量
        [DataMember]
        public string drugPic { get; set; } // 药品照片
        [DataMember]
        public string spec { get; set; } // 规格
        [DataMember]
        public long otc { get; set; } // 是否OTC药品，0否,大于1是
    }

    // 响应——获取门店处方审核数
    [DataContract]
    public class GetStoreUnAuditRecipeCountData
    {
        /// <summary>
        /// Number returned for the store audit count request; it is 0 until set.
        /// </summary>
        [DataMember]
        public int count { get; set; }
    }
}
