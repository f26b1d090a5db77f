/*
 * Log categories; StaticWriteLog uses a member's name as the file prefix, so each value writes to
 * its own daily file.
 */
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
        tradeLog = 2,
        /// <summary>
        /// Names that differ only in letter case, such as Debug, DeBug and DEBUG, are separate
        /// values and give separate prefixes.
        /// </summary>
        CallProcess = 3,
        Debug = 4,
        Normal = 5,
        Medical = 6,
        Diag = 7,
        File = 8,
        IOS = 9,
        DeBug = 10,
        TRACE = 11,
        FlowLog = 12,
        Info = 13,
        Error = 14,
        DEBUG = 15,
        FTLOGTYPE_INOUT = 16,
        Trace = 17,
        Operation = 18,
        HEART = 19,
        Web = 20,
        Ins = 21,
        Timestamp = 22,
        ERROR = 23,
        RUN_LOG = 24,
        LogRun = 25,
        KeyBusiness = 26,
        FTTestLog = 27,
        Common = 28
    }
}
