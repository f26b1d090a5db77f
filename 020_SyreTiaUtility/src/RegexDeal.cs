/*
 * Accepts only 11-digit numbers: a 1, two digits from the listed prefix ranges, then eight more.
 * Null input throws.
 */
using System.Text.RegularExpressions;

namespace SyreTia.Utility
{
    public class RegexDeal
    {
        //验证手机号
        public static bool CheckPhoneNo(string strPhone)
        {
            string regExp = @"^1(3[0-9]|4[579]|5[0-35-9]|6[0-9]|7[0-8]|8[0-9]|9[0-9])\d{8}$";
            return Regex.IsMatch(strPhone, regExp);
        }
    }
}
