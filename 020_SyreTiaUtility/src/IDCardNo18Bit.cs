/*
 * Validates 18-character identity numbers by regular expression and reads birth date and sex from
 * fixed positions: indexes 6–9 hold the year, 10–11 the month, 12–13 the day, 16 the sex digit,
 * and 17 a final digit or X. Each method checks the format first and returns -2 or an empty string
 * for a number that does not match. Only the shape is checked: the last character is accepted as
 * any digit or X/x, and no checksum is computed.
 */
using System;
using System.Text.RegularExpressions;

namespace SyreTia.Utility
{
    /// <summary>
    ///  18位身份证号码验证器
    /// </summary>
    public class IDCardNo18Bit : IIDCardNo
    {
        /// <summary>
        /// 18位身份证的正则表达式
        /// ^[1-9]\d{5}(18|19|([23]\d))\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\d{3}[0-9Xx]$
        /// ^ 匹配开头
        /// [1-9]\d{5} 匹配6位地区代码
        /// (18|19|([23]\d)) 匹配 年
        /// ((0[1-9])|(10|11|12))匹配 月
        /// (([0-2][1-9])|10|20|30|31) 匹配 日
        /// \d{3} 匹配 末两位以及最后一位数字
        /// [0-9Xx] 匹配 最后一位必须是 数字或x，大小写X都行
        /// $ 匹配结尾
        /// </summary>
        public static string IDCardNoPattern = @"^[1-9]\d{5}(18|19|([23]\d))\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\d{3}[0-9Xx]$";

        /// <summary>
        /// 从有效身份证号获取月龄
        /// </summary>
        /// <param name="idCardNo">有效身份证号；不验证身份证号是否有效，仅做格式校验</param>
        public int GetAgeMonth(string idCardNo, DateTime now)
        {
            int ageMonth;

            // The year group admits 18xx, 19xx, 2xxx and 3xxx, so any year from 1800 to 3999
            // passes the format check.
            if (IsCorrectFormat(idCardNo))
            {
                try
                {
                    // 18位的身份证号，第7位到第14位代表出生日期
                    string birthDayStr = idCardNo.Substring(6, 8);
                    // birthDayStr is yyyyMMdd, so 20000229 gives 29 February 2000. The pattern
                    // also accepts 19990229 or 20010431; the DateTime constructor then throws, and
                    // the result is -1.
                    DateTime birthDay = new DateTime(Convert.ToInt32(birthDayStr.Substring(0, 4)), Convert.ToInt32(birthDayStr.Substring(4, 2)), Convert.ToInt32(birthDayStr.Substring(6, 2)));

                    ageMonth = AgeUtil.GetAgeMonth(birthDay, now);
                }
                catch (Exception)
                {
                    ageMonth = -1;
                }
            }
            else
            {
                ageMonth = -2;
            }

            return ageMonth;
        }

        /// <summary>
        /// 获取从身份证中获取2位的出生日期
        /// </summary>
        /// <returns>dd</returns>
        public string GetDateOfBirth(string idCardNo)
        {
            string result = "";

            if (IsCorrectFormat(idCardNo))
            {
                // Indexes 12–13 hold the day, so 19851231 at indexes 6–13 gives '31'.
                try
                {
                    // 18位的身份证号，从13到14位为生日日期
                    result = idCardNo.Substring(12, 2);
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
            string result = "";

            if (IsCorrectFormat(idCardNo))
            {
                // Indexes 10–11, so the same example gives '12'.
                try
                {
                    // 18位的身份证号，从11到12位为生日月份
                    result = idCardNo.Substring(10, 2);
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

            // Index 16 is the last of the three digits before the final character; odd gives 1 and
            // even gives 2.
            try
            {
                // 取出18位身份证中的第17位数字，判断是否为偶数
                // 偶数代表女性
                if (Convert.ToInt32(idCardNo.Substring(16, 1)) % 2 == 0)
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
        /// 获取身份证中的4位出身年份
        /// </summary>
        /// <returns>yyyy</returns>
        public string GetYearOfBirth(string idCardNo)
        {
            string result = "";

            if (IsCorrectFormat(idCardNo))
            {
                // Four digits at indexes 6–9 are taken as they are, so unlike the 15-character
                // form no century is added.
                try
                {
                    // 18位的身份证号，从7到10位为生日年份
                    result = idCardNo.Substring(6, 4);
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
                // A null number throws inside IsMatch, and the catch turns that into false.
                return Regex.IsMatch(idCardNo, IDCardNoPattern);
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
