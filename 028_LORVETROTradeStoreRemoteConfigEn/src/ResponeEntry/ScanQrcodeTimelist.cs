using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.StoreRemoteConfig.Entries.ResponeEntry
{
    /// <summary>
    /// 扫描时间配置对象
    /// </summary>
    [DataContract]
    public class ScanQrcodeTimelist
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public String limitTime { get; set; }

        /// <summary>
        /// 是否扫描 扫描：1, 不扫描：-1直接通过
        /// </summary>
        [DataMember]
        public int isScan { get; set; }
        /// <summary>
        /// 是否异常终端 1: 异常终端
        /// </summary>
        [DataMember]
        public int isException { get; set; }
        /// <summary>
        /// 是否使用医护人员 1 使用  否则不使用
        /// </summary>
        [DataMember]
        public int useChainDoctor { get; set; }
        /// <summary>
        /// 是否是VIP
        /// </summary>
        [DataMember]
        public int isVip { get; set; } = 1;
    }

    /// <summary>
    /// 扫描二维码时间 
    /// </summary>
    [DataContract]
    public class ScanQrcodeTime
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        public TimeSpan StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        public TimeSpan EndTime { get; set; }
    }
}
