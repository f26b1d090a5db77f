/*
 * Picks whichever of IDCardNo18Bit and IDCardNo15Bit has a pattern that accepts the number and
 * forwards each query to it. Invalid input gives -2 for the numeric queries and an empty string
 * for the birth-date parts, so callers can test results without catching exceptions. It also
 * checks mobile phone numbers by pattern.
 */
using System;
using System.Collections.Generic;

namespace SyreTia.Utility
{
    /// <summary>
    /// 身份证号辅助类
    /// </summary>
    public static class IDCardNoHelper
    {
        /// <summary>
        /// 身份证号码的处理实例
        /// </summary>
        private static List<IIDCardNo> iDCardNoImpls = new List<IIDCardNo>() { new IDCardNo18Bit(), new IDCardNo15Bit() };

        /// <summary>
        /// 获取可以进行有效身份证号码处理的IIDCardNo实例
        /// </summary>
        private static IIDCardNo GetImplByIdCardNo(string idCardNo)
        {
            // Find returns the first implementation whose IsCorrectFormat accepts the number, or
            // null. The patterns require exactly 18 and exactly 15 characters, so at most one can
            // match and the list order does not change the result.
            return iDCardNoImpls.Find(f => f.IsCorrectFormat(idCardNo));
        }

        /// <summary>
        /// 判断是否有效身份证号
        /// </summary>
        /// <returns>true：有效格式；false：其他</returns>
        public static bool IsCorrectFormat(string idCardNo)
        {
            return GetImplByIdCardNo(idCardNo) != null;
        }

        /// <summary>
        /// 从有效身份证号获取年龄
        /// </summary>
        /// <param name="idCardNo">身份证号；不验证身份证号是否有效，仅做格式校验</param>
        /// <param name="now">当前日期；如果有自定义的“当前日期”，可以自己进行传入</param>
        /// <returns>-2：身份证不是有效格式；-1：身份证日期部分有错误，不是有效日期；其他count：身份证有效，得到真实年龄数</returns>
        public static int GetAge(string idCardNo, DateTime now)
        {
            int ageMonth = GetAgeMonth(idCardNo, now);

            if (ageMonth < 0)
            {
                return ageMonth;
            }

            // Integer division drops leftover months, so 245 months gives 20 years. Negative codes
            // are returned before dividing, because -1 / 12 would otherwise turn into 0.
            return ageMonth / 12;
        }

        /// <summary>
        /// 从有效身份证号获取月龄
        /// 月龄类型共以下两种，由产品确实具体是以下哪种：
        /// （1）以当前日期替代生日日期，即把生日设置为当前系统日期，然后与当前日期做“日”的减法，最终按12个月换算成年，按30天或31天换算成月，尾数不算成月的月龄
        /// （2）以当前日期替代生日日期，即把生日设置为当前系统日期，然后与当前日期做年月的减法，尾数4个月算4个月、5个月，还是算6个月，由产品自己去确定后决定
        /// </summary>
        /// <param name="idCardNo">有效身份证号；不验证身份证号是否有效，仅做格式校验</param>
        /// <param name="now">当前日期；如果有自定义的“当前日期”，可以自己进行传入</param>
        /// <returns>-2：身份证不是有效格式；-1：身份证日期部分有错误，不是有效日期；其他count：身份证有效，得到真实月龄数</returns>
        public static int GetAgeMonth(string idCardNo, DateTime now)
        {
            IIDCardNo idCardImpl = GetImplByIdCardNo(idCardNo);

            if (idCardImpl == null)
            {
                return -2;
            }

            // The chosen implementation checks the format again and can still return -1 when the
            // date part is not a real date.
            return idCardImpl.GetAgeMonth(idCardNo, now);
        }

        /// <summary>
        /// 从有效身份证号获取性别
        /// </summary>
        /// <param name="idCardNo">有效身份证号；不验证身份证号是否有效，仅做格式校验</param>
        /// <returns>-2：身份证不是有效格式；-1：身份证日期部分有错误，不是有效日期；1：男性；2：女性</returns>
        public static int GetSex(string idCardNo)
        {
            IIDCardNo idCardImpl = GetImplByIdCardNo(idCardNo);

            if (idCardImpl == null)
            {
                return -2;
            }

            return idCardImpl.GetSex(idCardNo);
        }

        /// <summary>
        /// 获取从身份证中获取4位的出生年份
        /// </summary>
        public static string GetYearOfBirth(string idCardNo)
        {
            IIDCardNo idCardImpl = GetImplByIdCardNo(idCardNo);

            if (idCardImpl == null)
            {
                // Empty rather than null, matching what the implementations return for a bad
                // format.
                return string.Empty;
            }

            return idCardImpl.GetYearOfBirth(idCardNo);
        }

        /// <summary>
        /// 获取从身份证中获取2位的出生月份
        /// </summary>
        public static string GetMonthOfBirth(string idCardNo)
        {
            IIDCardNo idCardImpl = GetImplByIdCardNo(idCardNo);

            if (idCardImpl == null)
            {
                return string.Empty;
            }

            return idCardImpl.GetMonthOfBirth(idCardNo);
        }

        /// <summary>
        /// 获取从身份证中获取2位的出生日期
        /// </summary>
        public static string GetDateOfBirth(string idCardNo)
        {
            IIDCardNo idCardImpl = GetImplByIdCardNo(idCardNo);

            if (idCardImpl == null)
            {
                return string.Empty;
            }

            return idCardImpl.GetDateOfBirth(idCardNo);
        }

        /// <summary>
        ///检查是否是有效的手机号码
        /// </summary>
        public static bool CheckPhoneNo(string str)
        {
            // Requires eleven digits: a 1, then one digit from 3 to 9, then nine more. A null str
            // is not caught here, and Regex.IsMatch throws ArgumentNullException.
            if (System.Text.RegularExpressions.Regex.IsMatch(str, "^[1][3456789]\\d{9}$"))
            {
                return true;
            }

            return false;
        }
    }
}
