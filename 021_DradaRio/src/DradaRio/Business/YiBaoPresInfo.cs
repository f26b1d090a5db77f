using SyreTia.DataDefine;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace DradaRio.Business
{
    /// <summary>
    /// 医保处方信息
    /// </summary>
    public class YiBaoPresInfo
    {
        /// <summary>
        /// 业务Id
        /// </summary>  
        [DataMember]
        public long busiId { get; set; }

        /// <summary>
        /// 店铺Id
        /// </summary> 
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 店名
        /// </summary> 
        [DataMember]
        public string storeName { get; set; }
        /// <summary>
        /// 处方地址
        /// </summary> 
        [DataMember]
        public string presUrl { get; set; }
        /// <summary>
        /// 签名类型
        /// </summary> 
        [DataMember]
        public string mCAType { get; set; }
        /// <summary>
        /// 处方类型
        /// </summary>  
        [DataMember]
        public string presTypeCode { get; set; }
        /// <summary>
        /// 多个处方信息
        /// </summary>  
        [DataMember]
        public List<PharmCaInfo> pharmCaList { get; set; }
    }
    /// <summary>
    /// 医生云返回通用数据
    /// </summary>
    [DataContract]
    public class FTDoctorRsp<T>
    {
        /// <summary>
        ///应急通路场景下：
     ///药店系统查询该数据用于区分当前页面，若无退出页面
     ///（医生还没点开问诊视频之前，就点击了去药店取药，此时仍然会跳转药店端问诊页面，
     ///因此药店端也必须处理类似情况） 
        /// </summary>
        [DataMember]
        public string doctorId { get; set; }
        /// <summary>
        /// "101" 接收方必须返回 {"code" : 0, "data" : "", "methodId" : "101.001","sequenceNo": ""}
        ///[发送方的字段] 医生云 -> 药店 : 医生端点击取药
        /// </summary>
        [DataMember]
        public int cmdType { get; set; }
        /// <summary>
        /// 业务数据 启方接受方约定
        /// </summary>
        [DataMember]
        public T busiData { get; set; }
        /// <summary>
        /// 问诊channelId
        /// </summary>
        [DataMember]
        public string channelId { get; set; }

        [DataMember]
        public string videoType { get; set; }
    }
}
