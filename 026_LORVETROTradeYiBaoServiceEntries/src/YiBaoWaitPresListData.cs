/*
 * Response shapes for the pending-review prescription queue: a paged wrapper holding a total count
 * and a list, the list item, and a detail form that adds the prescription's drug data as an
 * unparsed JSON string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    /// <summary>
    /// The list holds one page while total counts the whole result set, so with total 45 and rows
    /// 20, pages 1 to 3 carry 20, 20 and 5 items.
    /// </summary>
    [DataContract]
    public class YiBaoWaitPresListData
    {
        /// <summary>
        /// 查询结果集总条数
        /// </summary>
        [DataMember(Name = "total")]
        public long total { get; set; }

        /// <summary>
        /// 查询结果集
        /// </summary>
        [DataMember(Name = "list")]
        public List<YiBaoWaitPres> list { get; set; }
    }

    [DataContract]
    public class YiBaoWaitPres
    {
        /// <summary>
        /// Key of the pending-prescription row; this is the value the id field of
        /// YiBaoShowWaitPresCommonParam expects.
        /// </summary>
        [DataMember(Name = "id")]
        public long id { get; set; }

        /// <summary>
        /// Held as a long, the same type as storeId in GetYiBaoShowWaitPresListParam.
        /// </summary>
        [DataMember(Name = "storeId")]
        public long storeId { get; set; }

        /// <summary>
        /// 患者姓名
        /// </summary>
        [DataMember(Name = "patientName")]
        public string patientName { get; set; }

        /// <summary>
        /// 患者身份证号
        /// </summary>
        [DataMember(Name = "patientIdCard")]
        public string patientIdCard { get; set; }

        /// <summary>
        /// 患者手机号
        /// </summary>
        [DataMember(Name = "patientPhone")]
        public string patientPhone { get; set; }

        /// <summary>
        /// 患者性别
        /// </summary>
        [DataMember(Name = "patientGender")]
        public string patientGender { get; set; }

        /// <summary>
        /// 患者主诉
        /// </summary>
        [DataMember(Name = "symptom")]
        public string symptom { get; set; }

        /// <summary>
        /// 疾病名称
        /// </summary>
        [DataMember(Name = "illness")]
        public string illness { get; set; }

        /// <summary>
        /// 连锁id
        /// </summary>
        [DataMember(Name = "chainId")]
        public string chainId { get; set; }

        /// <summary>
        /// 医院id
        /// </summary>
        [DataMember(Name = "hospitalId")]
        public string hospitalId { get; set; }

        /// <summary>
        /// 医院电子处方id
        /// </summary>
        [DataMember(Name = "thirdId")]
        public string thirdId { get; set; }

        /// <summary>
        /// 开具时间/最后一次修改时间
        /// </summary>
        [DataMember(Name = "presTime")]
        public string presTime { get; set; }
    }

    /// <summary>
    /// Inherits every list-item field; json stays a raw string and needs a second parse before the
    /// drugs can be read.
    /// </summary>
    [DataContract]
    public class YiBaoWaitPresDetail : YiBaoWaitPres
    {
        /// <summary>
        /// 处方药品信息,JSON格式串，药品详情与平台【/store/singlePres】接口返回一致
        /// </summary>
        [DataMember(Name = "json")]
        public string json { get; set; }
    }
}
