namespace SyreTia.Log
{
    /// <summary>
    /// 存储的方式
    /// </summary>
    public enum PelveNoTypeEnum
    {
        /// <summary>
        /// 默认的日志
        /// </summary>
        None = 0,
        /// <summary>
        /// 业务日志
        /// </summary>
        businessLog = 1,
        /// <summary>
        /// trade行情和交易日志
        /// </summary>
        tradeLog = 2
    }
}
