using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DradaRio {

    /// <summary>
    /// 微信端回调的数据
    /// </summary>
    public class WeChatCallBackData<T> {
        /// <summary>
        /// 【发】接口服务的版本号
        /// </summary>
        public int type { get; set; } = -1;

        /// <summary>
        /// 【接】接口返回码
        /// </summary>
        public int code { get; set; } = -1;

        /// <summary>
        /// 【接】姓名
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 【接】就医卡号
        /// </summary>
        public string cardNo { get; set; }

        /// <summary>
        /// 【接】卡照片url，自动生成32位随机大小写字符+数字
        /// </summary>
        public string cardUrl { get; set; }

        /// <summary>
        /// 【接】微信返回的openId
        /// </summary>
        public string openId { get; set; }

        /// <summary>
        /// 【接】微信返回的openId对应用户的昵称
        /// </summary>
        public string nickName { get; set; }

        /// <summary>
        /// 【接】微信返回的openId对应用户的头像
        /// </summary>
        public string headimgurl { get; set; }

        /// <summary>
        /// 【接】原始数据
        /// </summary>
        public string rawData { get; set; }

        /// <summary>
        /// 【接】业务数据
        /// </summary>
        public T data { get; set; }

        /// <summary>
        /// 【发】门店ID
        /// </summary>
        public string storeId { get; set; } = "-1";

        /// <summary>
        /// 【发】连锁ID
        /// </summary>
        public string chainId { get; set; } = "-1";

        /// <summary>
        /// 【发】是否伴随销售；-1未用，0不匹配，1匹配
        /// </summary>
        public string saleFlag { get; set; } = "-1";

        /// <summary>
        /// 【发】action；1:查询 2:出处方 3:拿药 4:报销
        /// </summary>
        public string actionType { get; set; } = "1";

        public string isPersonalHealthCare { get; set; } = "0";

        //医保接口返回
        /// <summary>
        /// 【接】病历
        /// </summary>
        public CaseInfo caseInfo { get; set; }

        public int mInsuranceType { get; set; }

        public int mSecInsuranceType { get; set; }

        public List<string> region { get; set; }

        public int isCommonDrug { get; set; }

        public int isCover { get; set; }

        //多科会诊选择的科室Ids
        public List<long> dpmtIds { get; set; }
        public List<long> selectDpmtIds { get; set; }

        public List<string> diagCodeList { get; set; }

        /// <summary>
        /// 是否为丰都项目
        /// </summary>
        public int isVirtual { get; set; }

        public string mdtrtId { get; set; }

        public string hospitalId { get; set; }
        /// <summary>
        /// 三明市推荐到院，此值和HospitalId一样均为院内管理ID
        /// </summary>
        [DataMember]
        public string ybHospitalId { get; set; }
        /// <summary>
        /// 【发】中药类型
        /// </summary>
        public WxChinesePresDrugs chinesePresDrugs { get; set; }
        /// <summary>
        /// 接诊类型，2线上（获取超级处方库）1线下
        /// </summary>
        public string presType { get; set; }
        /// <summary>
        /// 【发】中药类型
        /// </summary>
        public string diagType { get; set; }
        /// <summary>
        /// 【发】诊断是否使用最新诊断科室
        /// </summary>
        public string isUseDpmtId { get; set; }

        /// <summary>
        /// 医保登录数据
        /// </summary>
        public Business.YiBaoTerminalData yiBaoData { get; set; }

        public string mac { get; set; }

        /// <summary>
        /// 常用药学校的连锁id
        /// </summary>
        public string commonDrugChainId { get; set; }

        public string wxToDoctorWorkstationJson { get; set; }

        public WeChatCallBackData() {
        }
    }

    /// <summary>
    /// 微信回调数据的业务层
    /// </summary>
    public class WeChatCallBackBusinessDataBase<T> {
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string custName { get; set; }

        /// <summary>
        ///  年龄
        /// </summary>
        public double custAge { get; set; } = 0;

        public string custMonth { get; set; }

        /// <summary>
        /// 用户性别
        /// </summary>
        public string custSex { get; set; }

        /// <summary>
        /// 用户体重
        /// </summary>
        public string custWeight { get; set; }

        /// <summary>
        /// 药品的集合
        /// </summary>
        public List<T> drugList { get; set; }

        /// <summary>
        /// 处方金额
        /// </summary>
        public double jiNumber { get; set; } = 0;

        /// <summary>
        /// 用户ID
        /// </summary>
        public string custID { get; set; }

        /// <summary>
        /// 医保卡号 外部调用填入 病历号
        /// </summary>
        public string socialCard { get; set; }

        /// <summary>
        /// ecToken
        /// </summary>
        public string ecToken { get; set; }

        public int isUsed { get; set; } = 0;

        /// <summary>
        /// 肝功异常类型
        /// </summary>
        public int liver { get; set; } = 0;

        /// <summary>
        /// 肾功异常类型
        /// </summary>
        public int kidney { get; set; } = 0;

        /// <summary>
        /// 用药反预 有无过敏史等
        /// </summary>
        public int ADRs { get; set; } = 0;

        public string ADRsTxt { get; set; }

        public int history { get; set; } = 0;

        public string historyTxt { get; set; }

        public int allergy { get; set; } = 0;

        public string allergyTxt { get; set; }

        /// <summary>
        /// 妊娠期类型
        /// </summary>
        public int pregnant { get; set; } = 0;

        /// <summary>
        /// 妊娠类型
        /// </summary>
        public int pregnantType { get; set; } = 0;

        /// <summary>
        /// 备注
        /// </summary>
        public string desc { get; set; }

        /// <summary>
        /// 开方类型
        /// </summary>
        public int drugType { get; set; } = 0;

        /// <summary>
        /// 医师电话
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// 【接】微信支付返回的授权号
        /// </summary>
        [Obsolete]
        public string PayAuthNo { get; set; }

        /// <summary>
        /// 卡类型 0 身份证 1 医保卡 2 病历号 3 社保卡号（诊断）
        /// </summary>
        public int cardType { get; set; } = -1;

        /// <summary>
        /// 问诊类型 1图文 2视频 3处方 4精神心理 52中药
        /// </summary>
        public int consultType { get; set; } = -1;

        /// <summary>
        /// 复诊开方的bookId
        /// </summary>
        public string bookId { get; set; } = "";

        /// <summary>
        /// 关联处方类型Id
        /// </summary>
        public List<long> titleIds { get; set; }
    }
    /// <summary>
    /// 中药数据
    /// </summary>
    [DataContract]
    public class WxChinesePresDrugs {
        /// <summary>
        /// 总剂数
        /// </summary>
        [DataMember]
        public string sumCount { get; set; }

        /// <summary>
        /// 用药频率编码
        /// </summary>
        [DataMember]
        public string frequencyCode { get; set; }

        /// <summary>
        /// 用药频率
        /// </summary>
        [DataMember]
        public string frequency { get; set; }
        /// <summary>
        /// 每次用量(次)
        /// </summary>
        [DataMember]
        public string dosageCount { get; set; }
        /// <summary>
        /// 每次用量单位(次)
        /// </summary>
        [DataMember]
        public string dosageUnit { get; set; }
        /// <summary>
        /// 用药途径编码
        /// </summary>
        [DataMember]
        public string useageCode { get; set; }
        /// <summary>
        /// 用药途径编码
        /// </summary>
        [DataMember]
        public string useage { get; set; }
        /// <summary>
        /// 用药天数
        /// </summary>
        [DataMember]
        public string medcDays { get; set; }

        /// <summary>
        /// 药物
        /// </summary>
        [DataMember]
        public List<WxSingleChineseDrug> drugs { get; set; }
    }
    /// <summary>
    /// 单剂药品
    /// </summary>
    [DataContract]
    public class WxSingleChineseDrug {
        /// <summary>
        /// 药品ID
        /// </summary>
        [DataMember]
        public string drugId { get; set; }

        /// <summary>
        /// 数量(1克不要写0.001，是1)
        /// </summary>
        [DataMember]
        public string count { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [DataMember]
        public string drugUnit { get; set; }

        /// <summary>
        /// 脚注
        /// </summary>
        [DataMember]
        public string tcmherbFoote { get; set; }
    }


    /// <summary>
    /// 咸阳银海返回的数据病历信息
    /// </summary>
    public class WelriRenScanBackData {
        /// <summary>
        /// 医保编号
        /// </summary>
        public string mdtrtId { get; set; }

        /// <summary>
        /// 处方ID
        /// </summary>
        public string presId { get; set; }

        /// <summary>
        /// 关联处方类型Id
        /// </summary>
        public List<long> titleIds { get; set; }
    }
}
