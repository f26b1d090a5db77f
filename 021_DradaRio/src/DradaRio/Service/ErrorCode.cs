using SyreTia.Log;
using System;

namespace DradaRio.Service
{
    /// <summary>
    /// 接口调用异常时的错误码
    /// </summary>
    public static class ErrorCode
    {
        /// <summary>
        /// 记录异常，返回该服务的异常错误码
        /// </summary>
        /// <param name="e">调用接口时的异常</param>
        /// <param name="serviceErrorCode">服务的异常错误码</param>
        public static int GetMessageCode(Exception e, int serviceErrorCode)
        {
            PelveNo.Instance.WriteLog("ErrorCode.GetMessageCode", e);
            return serviceErrorCode;
        }
    }
}
