using System;
using System.Runtime.Serialization;


namespace Updater.Entity.Trade.APPMWebService
{
    /// <summary>
    /// 版本参数
    /// </summary>
    [DataContract]
    public class VersionParam
    {
        /// <summary>
        /// 类型 1.表示后台管理系统，2.表示客户端
        /// </summary>
        [DataMember]
        public int type { get; set; }

        /// <summary>
        /// 药店id
        /// </summary>
        [DataMember]
        public long storeId { get; set; }

        /// <summary>
        /// 客户端账号
        /// </summary>
        [DataMember]
        public string account { get; set; }
    }

    /// <summary>
    /// 返回结构
    /// </summary>
    [DataContract]
    public class Result<T>
    {
        /// <summary>
        /// 返回消息
        /// </summary>
        [DataMember]
        public string msg { get; set; }

        /// <summary>
        /// 返回码
        /// </summary>
        [DataMember]
        public string resultCode { get; set; }

        /// <summary>
        /// 返回值
        /// </summary>
        [DataMember]
        public T resultObject { get; set; }
        /// <summary>
        /// 返回值
        /// </summary>
        [DataMember]
        public T result { get; set; }
    }

    /// <summary>
    /// 版本信息
    /// </summary>
    [DataContract]
    public class Version
    {
        /// <summary>
        /// 版本号
        /// </summary>
        [DataMember]
        public string version { get; set; }

        /// <summary>
        /// 支持此版本客户端
        /// </summary>
        [DataMember]
        public string compatibleVersion { get; set; }

        /// <summary>
        /// 文件url
        /// </summary>
        [DataMember]
        public string fileUrl { get; set; }

        /// <summary>
        /// 更新日志
        /// </summary>
        [DataMember]
        public string changeLog { get; set; }

        /// <summary>
        /// 注册时间
        /// </summary>
        [DataMember]
        public string regTime { get; set; }
    }
    [DataContract]
    public class HeartData
    {
        [DataMember]
        public int heart { get; set; }
        [DataMember]
        public string time { get; set; }
        [DataMember]
        public int wait { get; set; }
    }
}
