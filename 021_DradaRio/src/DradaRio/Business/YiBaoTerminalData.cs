/*
 * Carries a consultation's medical-insurance terminal data as data-contract members. These cover
 * visit and prescription ids, hospital codes, person and insurance numbers, tokens, mode and
 * source flags, settlement fields and a list of WxDiseInfo entries. Clone makes a copy by writing
 * this object to JSON with JsonDeal and parsing the text back into a new YiBaoTerminalData. Nested
 * data such as the opspRegList list is therefore rebuilt rather than shared.
 */
using SyreTia.DataDefine;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.SysPara;
using DradaRio.User;
using LORVETRO.Trade.ERP.Entries;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.YiBaoService.Entries;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DradaRio.Business
{
    /// <summary>
    /// 医保终端数据
    /// </summary>
    [DataContract]
    public class YiBaoTerminalData
    {
        [DataMember]
        public string mdtrtId { get; set; }
        /// <summary>
        /// presId is the only numeric member; every other member is a string except the opspRegList
        /// list, so a missing value reads as 0 here and null elsewhere.
        /// </summary>
        [DataMember]
        public long presId { get; set; }
        /// <summary>
        /// 医疗机构编码
        /// </summary>
        [DataMember]
        public string hospitalCode { get; set; }
        /// <summary>
        /// 医疗机构ID
        /// </summary>
        [DataMember]
        public string hospitalId { get; set; }

        [DataMember]
        public string psnNo { get; set; }
        [DataMember]
        public string insuPlcNo { get; set; }
        [DataMember]
        public string patnBusiNo { get; set; }
        [DataMember]
        public string randomBusiId { get; set; }
        /// <summary>
        /// 就诊序号
        /// </summary> 
        [DataMember]
        public string iptOtpNo { get; set; }

        [DataMember]
        public string mdtrtTime { get; set; }

        /// <summary>
        /// The only member whose name starts with a capital letter; a DataMember without a Name
        /// keeps that casing in data-contract serialization.
        /// </summary>
        [DataMember]
        public string PayAuthNo { get; set; }
        [DataMember]
        public string thirdBusiId { get; set; }
        /// <summary>
        /// ECtoken
        /// </summary>  
        [DataMember]
        public string ecToken { get; set; }
        /// <summary>
        /// 挂号流水号
        /// </summary> 
        [DataMember]
        public string bookId { get; set; }
        [DataMember]
        public string yltclb { get; set; }
        [DataMember]
        public string jgbh { get; set; }
        /// <summary>
        /// 互联网诊疗小程序
        /// </summary> 
        [DataMember]
        public string busiSource { get; set; }
        /// <summary>
        /// 医保模式 0：his，1：平台
        /// </summary> 
        [DataMember]
        public string yibaoMode { get; set; }
        /// <summary>
        /// 疑似新冠发热数据定义
        /// </summary> 
        [DataMember]
        public string sourceCode { get; set; }
        [DataMember]
        public string groundId { get; set; }
        /// <summary>
        /// 微信小程序，生成中药医嘱
        /// </summary> 
        [DataMember]
        public string wxMiniLog { get; set; }

        /// <summary>
        /// 医保结算信息YBSettleInfo
        /// </summary> 
        [DataMember]
        public string needSettleHis { get; set; }

        /// <summary>
        /// setlId
        /// </summary> 
        [DataMember]
        public string setlId { get; set; }
        /// <summary>
        /// 费用类型
        /// </summary> 
        [DataMember]
        public string costType { get; set; }
        /// <summary>
        /// 额外数据
        /// </summary> 
        [DataMember]
        public string extraContent { get; set; }
        [DataMember]
        public List<WxDiseInfo> opspRegList { get; set; }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public YiBaoTerminalData Clone()
        {
            // The copy holds only what the JSON round trip writes and reads back, and editing the
            // copy's list leaves this object's list unchanged.
            return JsonDeal.JsonToObject<YiBaoTerminalData>(JsonDeal.ObjectToJson(this));
        }
    }
}
