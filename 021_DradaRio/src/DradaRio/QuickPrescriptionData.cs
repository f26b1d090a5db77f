using SyreTia.DataDefine.Entity.Diagnosis;
using System.Collections.Generic;

namespace DradaRio {
    /// <summary>
    /// 快速开方数据
    /// </summary>
    /// <typeparam name="T">药品实体</typeparam>
    public class QuickPrescriptionData<T> {
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string custName { get; set; }
        /// <summary>
        ///  年龄
        /// </summary>
        public string custAge { get; set; }
        public string custMonth { get; set; }
        /// <summary>
        /// 用户性别
        /// </summary>
        public string custSex { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex {
            get {
                if (custSex == "2" || custSex == "S00030002") {
                    return "女";
                }
                if (custSex == "1" || custSex == "S00030001") {
                    return "男";
                }
                return "未知";
            }
        }
        /// <summary>
        /// 用户体重
        /// </summary>
        public double custWeight { get; set; } = 0;
        /// <summary>
        /// 药品的集合
        /// </summary>
        public List<T> drugList { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string custID { get; set; }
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
        public bool IsChineseMedicinePrescription { get { return consultType == 5; } }
        public bool IsWesternMedicinePrescription { get { return consultType == 3; } }
        public bool IsMentalPrescription { get { return consultType == 4; } }
        /// <summary>
        /// 中草药默认煎煮方式
        /// </summary>
        public string chineseMedicineDosage { get; set; }
        /// <summary>
        /// 医师电话
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// 医师账号
        /// </summary>
        public string account { get; set; }

        /// <summary>
        /// 医院ID
        /// </summary>
        public string hospitalId { get; set; }

        /// <summary>
        /// 门店Id
        /// </summary>
        public string storeId { get; set; }


        /// <summary>
        /// 连锁Id
        /// </summary>
        public string chainId { get; set; }

        /// <summary>
        /// 开方类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 诊断集合
        /// </summary>
        public List<string> tags { get; set; }

        /// <summary>
        /// 上药标记
        /// </summary>
        public string syptmFlag { get; set; }

        /// <summary>
        /// 体重
        /// </summary>
        public string weight { get; set; }

        /// <summary>
        /// 过敏源
        /// </summary>
        public string guoms { get; set; }

        /// <summary>
        /// 身份证
        /// </summary>
        public string sfz { get; set; }
        /// <summary>
        /// 身份证图片
        /// </summary>
        public string sfzUrl { get; set; }

        /// <summary>
        /// 是否已跟患者确认
        /// </summary>
        public string confirmed { get; set; }

        /// <summary>
        /// 医嘱
        /// </summary>
        public string remark { get; set; }

        /// <summary>
        /// 关联处方类型Id
        /// </summary>
        public List<long> titleIds { get; set; }

        /// <summary>
        /// 问诊类型 1图文 2视频 3处方 4精神心理 5中药
        /// </summary>
        public int consultType { get; set; } = -1;

        /// <summary>
        /// 复诊开方的bookId
        /// </summary>
        public string bookId { get; set; } = "";
        /// <summary>
        /// 诊断集合
        /// </summary>
        public List<WxDiagData> wxDiags { get; set; }
    }
}
