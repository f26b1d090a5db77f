using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    /// <summary>
    /// C端问诊 沟通记录摘要
    /// </summary>
    [DataContract]
    public class ConsultRecordItem
    {
        /// <summary>
        /// (businessId)	Long	业务流水号
        /// </summary>
        [DataMember]
        public long businessId { get; set; }

        /// <summary>
        /// (storeId)	Long	门店id
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// (storeName)	String	门店名
        /// </summary>
        [DataMember]
        public string storeName { get; set; }

        /// <summary>
        /// (startTime)	Date	发起时间
        /// </summary>
        [DataMember]
        public DateTime startTime { get; set; }

        /// <summary>
        /// (endTime)	Date	结束时间，如“20151204--162”
        /// </summary>
        [DataMember]
        public DateTime endTime { get; set; }

        /// <summary>
        /// (consultTime)	Int	问诊时间（单位分钟）
        /// </summary>
        [DataMember]
        public int consultTime { get; set; }

        /// <summary>
        /// (pharmName)	String	药师名称
        /// </summary>
        [DataMember]
        public string pharmName { get; set; }

        /// <summary>
        /// (isBinding)	Int	是否会员处方 1绑定，0未绑定
        /// </summary>
        [DataMember]
        public int isBinding { get; set; }

        /// <summary>
        /// (pharmAcct)	String	药师账号
        /// </summary>
        [DataMember]
        public string pharmAcct { get; set; }

        /// <summary>
        /// (presType)	Int	是否在线开方 0处方，1建议处方
        /// </summary>
        [DataMember]
        public int presType { get; set; }

        /// <summary>
        /// (symptomFlag)	Int	症状加1，不满意度客户都加1 
        /// </summary>
        [DataMember]
        public string symptomFlag { get; set; }

        /// <summary>
        /// (code)	Int	状态：20医生未抢单，21接单出错，22诊断出错，  【接单中】30医师接单中，      【接单成功】31医师接单成功 =(31;32;33),        【诊断中】32医师诊断中，      【诊断结束】33医师诊断结课束, =(30;31;32;33--------34药师审核中, ,   【审核成功】35药师审核成功，  【审核失败】36药师审核失败  37E证缴费中，38E证缴费成功  39 E证缴费失败  40完成  ------------=(37;38,39)  61医师驳回  50患者评价（问诊结束） 
        ///【订单完成】20医生未抢单  21接单出错  22诊断出错   61医师驳回  50患者评价（问诊结束）44医师改方
        ///【接单中】30医师接单中 
        ///【接单成功】31医师接单成功 
        ///【诊断中】32医师诊断中
        ///【诊断结束】33医师诊断结课束  
        ///---------------34药师审核中,      35药师审核成功  【36药师审核失败】
        ///---------------37E证缴费中  38E证缴费成功  39 E证缴费失败 40完成    锁住处方 60 36/60
        /// </summary>
        [DataMember]
        public string code { get; set; }

        /// <summary>
        /// （account）医生账号
        /// </summary>
        [DataMember]
        public string account { get; set; }

        /// <summary>
        /// 医生类型  0 专科；2二科
        /// </summary>
        [DataMember]
        public int type { get; set; }

        /// <summary>
        /// （title）医生职称
        /// </summary>
        [DataMember]
        public string title { get; set; }

        /// <summary>
        /// 医生头像
        /// </summary>
        [DataMember]
        public string avatar { get; set; }

        /// <summary>
        /// （dpmtName）科室名称
        /// </summary>
        [DataMember]
        public string dpmtName { get; set; }

        /// <summary>
        /// （custName）用户姓名
        /// </summary>
        [DataMember]
        public string custName { get; set; }

        /// <summary>
        /// 用户性别
        /// </summary>
        [DataMember]
        public string custSex { get; set; }

        /// <summary>
        /// 用户年龄
        /// </summary>
        [DataMember]
        public string custAge { get; set; }

        /// <summary>
        /// 备 注
        /// </summary>
        [DataMember]
        public string remark { get; set; }

        /// <summary>
        /// 医生推荐药品
        /// </summary>
        [DataMember]
        public List<RecommendDrug> recommendDrugs { get; set; }

        /// <summary>
        /// 实时挂号状态（-1.与挂号记录无接口时为-1）
        /// </summary>
        [DataMember]
        public int registerFlag { get; set; } = -1;
    }

    /// <summary>
    /// 医生推荐药品
    /// </summary>
    public class RecommendDrug
    {
        /// <summary>
        /// (businessId)	Long	业务流水号
        /// </summary>
        public long businessId { get; set; }

        /// <summary>
        /// 药品名称
        /// </summary>
        public string drugName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string spec { get; set; }

        /// <summary>
        /// 医保类型
        /// </summary>
        public int otc { get; set; }

        /// <summary>
        /// 药品数量
        /// </summary>
        public double drugAmount { get; set; }
    }
}
