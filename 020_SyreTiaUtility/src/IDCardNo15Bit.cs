/*
 * Validates 15-character identity numbers by regular expression and reads birth year, month, day
 * and sex from fixed positions: indexes 6–7 hold the year, 8–9 the month, 10–11 the day, and 14 a
 * digit or X. Every public method calls IsCorrectFormat first, so an invalid number yields -2 or
 * an empty string instead of an exception. GetAgeMonth builds the birth date from the year, month
 * and day getters and hands it to AgeUtil.GetAgeMonth.
 */
using System;
using System.Text.RegularExpressions;

namespace SyreTia.Utility
{
    public class IDCardNo15Bit : IIDCardNo
    {
        /// <summary>
        /// 15位身份证的正则表达式
        /// ^[1-9]\d{5}\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\d{2}[0-9Xx]$
        /// ^ 匹配开头
        /// [1-9]\d{5} 匹配6位地区代码
        /// \d{2} 匹配年，15身份证的年是两位数字
        /// ((0[1-9])|(10|11|12))匹配 月
        /// (([0-2][1-9])|10|20|30|31) 匹配 日
        /// \d{2} 匹配 末两位以数字
        /// [0-9Xx] 匹配 最后一位必须是 数字或x，大小写X都行
        /// $ 匹配结尾
        /// </summary>
        public static string IDCardNoPattern = @"^[1-9]\d{5}\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\d{2}[0-9Xx]$";

        /// <summary>
        /// 从有效身份证号获取月龄
        /// </summary>
        public int GetAgeMonth(string idCardNo, DateTime now)
        {
            if (!IsCorrectFormat(idCardNo))
            {
                // -2 means the format does not match; -1 below means the date part is not a real
                // calendar date.
                return -2;
            }

            try
            {
                // Date part 851231 becomes year 1985, month 12, day 31. The pattern allows day 31
                // in any month, so a date part such as 850231 passes the format check, but it
                // makes the DateTime constructor throw, which gives -1.
                DateTime birthDay = new DateTime(Convert.ToInt32(GetYearOfBirth(idCardNo)), Convert.ToInt32(GetMonthOfBirth(idCardNo)), Convert.ToInt32(GetDateOfBirth(idCardNo)));
                return AgeUtil.GetAgeMonth(birthDay, now);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// 获取从身份证中获取2位的出生日期
        /// </summary>
        /// <returns>dd</returns>
        public string GetDateOfBirth(string idCardNo)
        {
            // Characters at indexes 10–11, so date part 851231 gives '31'; the result is empty
            // when the format check fails.
            string result = "";

            if (IsCorrectFormat(idCardNo))
            {
                try
                {
                    // 15位的身份证号，从11到12位为生日日期
                    result = idCardNo.Substring(10, 2);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// 获取从身份证中获取2位的出生月份
        /// </summary>
        /// <returns>MM</returns>
        public string GetMonthOfBirth(string idCardNo)
        {
            // Indexes 8–9, so date part 851231 gives '12'.
            string result = "";

            if (IsCorrectFormat(idCardNo))
            {
                try
                {
                    // 15位的身份证号，从9到10位为生日月份
                    result = idCardNo.Substring(8, 2);
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// 从有效身份证号获取性别
        /// </summary>
        /// <returns>-2：身份证不是有效格式；-1：身份证日期部分有错误，不是有效日期；1：男性；2：女性</returns>
        public int GetSex(string idCardNo)
        {
            if (!IsCorrectFormat(idCardNo))
            {
                return -2;
            }

            int result = -1;

            // The 15th character, at index 14, is read. It may be X or x; Convert.ToInt32 then
            // throws and the result is -1 rather than a sex code. An odd digit gives 1, and an
            // even digit gives 2.
            try
            {
                // 取出15位身份证中的第15位数字，判断是否为偶数
                // 偶数代表女性
                if (Convert.ToInt32(idCardNo.Substring(14, 1)) % 2 == 0)
                {
                    result = 2;
                }
                else
                {
                    result = 1;
                }
            }
            catch (Exception)
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// 获取从身份证中获取4位的出生年份
        /// </summary>
        /// <param name="idCardNo">有效的15位身份证号，调用前需要确保身份证号是15位的有效格式，否则获得的值可能不准确</param>
        /// <returns>yyyy</returns>
        public string GetYearOfBirth(string idCardNo)
        {
            string result = "";

            if (IsCorrectFormat(idCardNo))
            {
                try
                {
                    // 15位的身份证号，从7到8位为生日年份，获取到的是年份后两位，如10
                    result = idCardNo.Substring(6, 2);

                    // 15位的旧身份证中的年份是1900后面的，所以手动把年份前面设置年19
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Only two year digits are present, so '19' is prefixed: '85' becomes
                        // '1985'.
                        result = "19" + result;
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// 判断是否有效身份证号
        /// </summary>
        /// <returns>true：有效格式；false：其他</returns>
        public bool IsCorrectFormat(string idCardNo)
        {
            try
            {
                // A null number makes Regex.IsMatch throw, and the catch turns that into false.
                return Regex.IsMatch(idCardNo, IDCardNoPattern);
            }
            catch (Exception)
            {
            }

            return false;
        }

    }
}
