/*
 * The shared date-time format string, a culture-independent date validity check, and a millisecond
 * timestamp helper.
 */
using System;
using System.Globalization;

namespace LORVETRO.UI.StepNode
{
    /// <summary>
    /// 日期时间格式与时间戳
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// 流程资源与查询接口使用的日期时间格式，如 2020-01-01 00:00:00
        /// </summary>
        public const string format1 = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 字符串是否为有效日期（如出生日期 yyyy-M-d）
        /// </summary>
        public static bool CheckFormat(string date)
        {
            DateTime dt;
            // Parsing uses the invariant culture, so field order does not depend on the machine's
            // settings; null, empty or unparsable text gives false.
            return DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
        }

        /// <summary>
        /// 时间戳，准确到毫秒
        /// </summary>
        public static long GetTimeStamp(DateTime dateTime)
        {
            return DradaRio.Business.DravoVelRemoteBusinessDmn.DateTimeToLongTimeStamp(dateTime);
        }
    }
}
