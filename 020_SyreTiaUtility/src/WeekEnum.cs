/*
 * Maps a day number to its Chinese weekday name, using the System.DayOfWeek numbering in which 0
 * is Sunday.
 */
namespace SyreTia.Utility
{
    public class WeekEnum
    {
        /// <summary>
        /// 方法返回对应的中文星期
        /// </summary>
        /// <param name="num">数字</param>
        /// <returns>中文星期几</returns>
        public static string DayOfWeekConvert(int num)
        {
            switch (num)
            {
                case 0:
                    return "星期天";
                case 1:
                    return "星期一";
                case 2:
                    return "星期二";
                case 3:
                    return "星期三";
                case 4:
                    return "星期四";
                case 5:
                    return "星期五";
                case 6:
                    return "星期六";
                // Any number outside 0 to 6 yields the literal "error" rather than an exception.
                default: return "error";
            }
        }
    }
}
