using SyreTia.DataDefine.Entity.Diagnosis;
using SyreTia.DataDefine.Entity.Dosage;

namespace DradaRio
{
    /// <summary>
    /// 医保二维码扫描后，医保项目回调的二维码信息格式数据
    /// </summary>
    public class MedicalInsuranceCallBackData
    {
        /// <summary>
        /// 姓名
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 身份证
        /// </summary>
        public string identity { get; set;}

        /// <summary>
        /// 公众号openId, 由回调应用获取
        /// </summary>
        public string openId { get; set; }

        /// <summary>
        /// 用户手机号
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// 业务类型, 1--门诊， 2--开方(处方上传)
        /// </summary>
        public int type { get; set; } = -1;

        /// <summary>
        /// 开方执行id
        /// </summary>
        public string storeId { get; set; } = "-1";
        /// <summary>
        /// 业务系统处方Id， 由回调应用提供
        /// </summary>
        public string chainId { get; set; } = "-1";

        /// <summary>
        /// 操作类型, 1--执行， 3--撤销
        /// </summary>
        public string actionType { get; set; } = "1";

        /// <summary>
        /// 业务系统医保业务ID, 回传此开方执行id，客户端在医保支付成功后回传，后续流程必须传回
        /// </summary>
        public string flowId { get; set; }

        /// <summary>
        /// 医保支付状态， 0-初始，1-进行中，2--成功 , 3--失败, 4--已取消。初始化可为空
        /// 0,4 状态流程走到这里基本完结，病人再次创建医保必须重头开始
        /// 1,3 状态在医保项目中可再次开装置走流程
        /// 2 ,如果医保项目关闭了还要再次打开图片地址， （用户点击关闭） 
        /// </summary>
        public string payStatus { get; set; }

        /// <summary>
        /// 采用key做为秘钥。
        /// </summary>
        public string key { get; set; }

        public string mac { get; set; }
        /// <summary>
        /// 医保卡号， 在获取身份信息后存储返回给回调服务， 可以自定义   
        /// </summary>
        public string ybId { get; set; }
        /// <summary>
        /// 医保会话id， 由回调服务返回，可选，用于处方退费，检查单退费和检验单退费
        /// </summary>
        public string sessionId { get; set; }
        /// <summary>
        /// 业务消息， 消息描述(主要针对医保后台错误码)
        /// </summary>
        public string message { get; set; }
}
}
