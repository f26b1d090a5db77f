using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    /// <summary>
    /// 获取医生和药师列表(医药顾问，视频问诊)
    /// 播药精灵服务端接口
    /// </summary>
    [DataContract]
    public class GetDoctorAndPharmListParam<Drug, Diagnosis> : TokenIdParam
    {
        /// <summary>
        /// 科室id数组
        /// </summary>
        [DataMember]
        public List<long> dpmtIds { get; set; }

        /// <summary>
        ///  门店id
        /// </summary>
        [DataMember]
        public string storeId { get; set; } = "-1";
        /// <summary>
        /// 连锁总店ID(-1时表示查询所有,当查询"我是超级店员"对应的连锁店ID时，查询所有分店，当查询某一"我是超级店员"下"分店ID时，则查询该分店的医生"）
        /// </summary>
        [DataMember]
        public string chainId { get; set; } = "-1";
        /// <summary>
        /// 区域ID
        /// </summary>
        [DataMember]
        public List<string> region { get; set; }

        /// <summary>
        /// 微信openID
        /// </summary>
        [DataMember]
        public string openId { get; set; }


        /// <summary>
        /// 是否个人素材专用(0 普通员工 1 常用药员工（获取自定义药品列表）)  2 获取医生素材)
        /// </summary>
        [DataMember]
        public string isPersonalHealthCare { get; set; } = "0";

        /// <summary>
        /// 客户端健康档案ID
        /// </summary>
        [DataMember]
        public int isCommonDrug { get; set; }

        /// <summary>
        /// 医生类型  0专科；2二科
        /// </summary>
        [DataMember]
        public int type { get; set; } = -1;

        [DataMember]
        public int mInsuranceType { get; set; }

        /// <summary>
        /// 1自有  2第三方
        /// </summary>
        [DataMember]
        public string saleFlag { get; set; } = "-1";

        [DataMember]
        public GetDoctorAndPharmListParamData<Drug, Diagnosis> data { get; set; }

        [DataMember]
        public string mac { get; set; }

        [DataMember]
        public string commonDrugChainId { get; set; }

        /// <summary>
        ///处方医生是否可以发送护肤美容
        /// </summary>
        [DataMember]
        public bool sendPHC { get; set; }

        /// <summary>
        /// 医保医院Id
        /// </summary>
        [DataMember]
        public string ybHospitalId { get; set; }
    }

    #region	生成约束：

    public class GetDoctorAndPharmListParamData<Drug, Diagnosis>
    {
        /// <summary>
        /// 生产 姓名
        /// </summary>

        [DataMember]
        public string custName { get; set; }
        /// <summary>
        /// 年龄
        /// </summary>
        [DataMember]
        public string custAge { get; set; }

        /// <summary>
        /// 用户年龄值（以月为单位）无用
        /// </summary>
        [DataMember]
        public double custMonth { get; set; }

        /// <summary>
        /// 性别0男 1女
        /// </summary>
        [DataMember]
        public string custSex { get; set; }
        /// <summary>
        /// 用户体重值（以kg为单位）
        /// </summary>
        [DataMember]
        public double custWeight { get; set; }
        /// <summary>
        /// 药品
        /// </summary>
        [DataMember]
        public List<Drug> drugList { get; set; }

        /// <summary>
        /// 展示用户的ID(处方单编号)
        /// </summary>
        [DataMember]
        public string custID { get; set; }
        /// <summary>
        /// 是否选择(如果为2: legacyData 返回APPMWebSerive.Entries.ResponseEntry.GetDoctorPharmListData_v2)
        /// (0未选择  1选择 2 webservice第二版机构型身份验证数据)
        /// </summary>
        [DataMember]
        public int isUsed { get; set; }
        /// <summary>
        /// 是否有肝功能异常
        /// </summary>
        [DataMember]
        public int liver { get; set; }
        /// <summary>
        /// 是否有肾功能异常
        /// </summary>
        [DataMember]
        public int kidney { get; set; }
        /// <summary>
        /// 是否有药物其他不良反应
        /// </summary>
        [DataMember]
        public int ADRs { get; set; }
        /// <summary>
        /// 药物其他不良反应描述
        /// </summary>
        [DataMember]
        public string ADRsTxt { get; set; }
        /// <summary>
        /// 是否有家族病史
        /// </summary>
        [DataMember]
        public int history { get; set; }
        /// <summary>
        /// 家族病史描述
        /// </summary>
        [DataMember]
        public string historyTxt { get; set; }
        /// <summary>
        /// 是否有药物过敏
        /// </summary>
        [DataMember]
        public int allergy { get; set; }
        /// <summary>
        /// 药物过敏描述
        /// </summary>
        [DataMember]
        public string allergyTxt { get; set; }
        /// <summary>
        /// 是否怀孕
        /// </summary>
        [DataMember]
        public int pregnant { get; set; }
        /// <summary>
        /// 怀孕类型（1：怀孕    2：哺乳            3：备孕）
        /// </summary>
        [DataMember]
        public int pregnantType { get; set; }

        /// <summary>
        /// 备注（处方医生用）
        /// </summary>
        [DataMember]
        public string desc { get; set; }

        /// <summary>
        /// C端用户手机号码
        /// </summary>
        [DataMember]
        public string phone { get; set; }

        /// <summary>
        /// 中医辨证记录
        /// </summary>
        [DataMember]
        public List<Diagnosis> wxDiags { get; set; }
    }
    #endregion
}
