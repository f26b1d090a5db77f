using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    /// <summary>
    /// C端问诊 沟通记录摘要
    /// 
    /// 状态： 21接单出错  22诊断出错  30医师接单中，  31医师接单成功 31 32医师诊断中，33医师诊断结束   34药师审核中，35药师审核成功  36药师审核失败  37E证缴费中，38E证缴费成功  39 E证缴费失败  40完成
    /// </summary>
    [DataContract]
    public class ConsultRecordAbstract
    {
        /// <summary>
        /// (count)	Integer	  院内处方图片数
        /// </summary>
        [DataMember]
        public long authPicCount;

        /// <summary>
        /// 业务流水号
        /// </summary>
        [DataMember]
        public long busiId;

        /// <summary>
        /// 问诊时长 单位分钟
        /// </summary>
        [DataMember]
        public long consultTime;

        /// <summary>
        /// 科室名称
        /// </summary>
        [DataMember]
        public string dpmtName;

        /// <summary>
        /// 药品名称集合
        /// </summary>
        [DataMember]
        public List<string> drugName;

        /// <summary>
        /// 预约时间 20160109 069 
        /// </summary>
        [DataMember]
        public string endTime;

        /// <summary>
        /// 开始时间 格式20160109 068
        /// </summary>
        [DataMember]
        public string startTime;

        /// <summary>
        /// 药师姓名
        /// </summary>
        [DataMember]
        public string pharmName;

        /// <summary>
        /// （药师）职称
        /// </summary>
        [DataMember]
        public string title;

        /// <summary>
        /// 订单类型	Integer	0普通，1E处方，2E问诊，3x健康咨询，4复诊，5预存方
        /// </summary>
        [DataMember]
        public long type;

        [DataMember]
        public int isBinding;

        [DataMember]
        public long entry;

        [DataMember]
        public string phone;

        [DataMember]
        public string code;


        [DataMember]
        public string authPic { set; get; }
    }

    /// <summary>
    /// 医保上传病例记录
    /// 
    /// 状态： 21接单出错  22诊断出错  30医师接单中，  31医师接单成功 31 32医师诊断中，33医师诊断结束   34药师审核中，35药师审核成功  36药师审核失败  37E证缴费中，38E证缴费成功  39 E证缴费失败  40完成
    /// </summary>
    [DataContract]
    public class YiBaoRecord : ConsultRecordAbstract
    {
    }
}
