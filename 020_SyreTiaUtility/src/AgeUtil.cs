/*
 * Computes an age in whole months between two dates, counting the current month only once its day
 * of month has been reached.
 */
using System;

namespace SyreTia.Utility
{
    public class AgeUtil
    {
        /// <summary>
        /// 转化成月龄
        /// </summary>
        /// <param name="birthDay"></param>
        /// <param name="now"></param>
        /// <returns></returns>
        public static int GetAgeMonth(DateTime birthDay, DateTime now)
        {
            try
            {
                int year = now.Year - birthDay.Year;
                int month = now.Month - birthDay.Month;
                int day = now.Day - birthDay.Day;

                int months = 0;
                // A now date in an earlier year than the birthday adds nothing here and can only
                // reach 0 or 1 through the day check.
                if (year == 0)
                {
                    //本年
                    if (month >= 0)
                    {
                        //已经过了生日那个月
                        months += (month - 1);
                    }
                }
                else if (year > 0)
                {
                    //年数相差大于1年
                    months += ((year - 1) * 12);
                    // Example: born 2020-03-15, now 2021-05-20. Year is 1, so months = 0 + (12 - 3
                    // + 5 - 1) = 13. The day difference of 5 is not negative, so the result is 14.
                    months += (12 - birthDay.Month + now.Month - 1);
                }
                if (day >= 0)
                {
                    //已经过了生日那一天
                    months++;
                }
                return months;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }
    }
}
