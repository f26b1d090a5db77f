/*
 * Holds the fixed appid, flag, secret and app key values as constants, plus the token shared by
 * the compliance and medical-insurance classes.
 */
namespace LORVETRO.Trade.ComplianceImp
{
    /// <summary>
    /// tokenValue starts null and changes only when a token fetch succeeds, so readers see null
    /// until the first successful fetch.
    /// </summary>
    public static class ComplianceTradeConstData
    {
        /// <summary>
        /// appid，32位密钥
        /// </summary>
        public const string appidValue = "YOUR_APP_ID";
        /// <summary>
        /// 合规账户用户标识
        /// </summary>
        public const string flagValue = "YOUR_FLAG";
        /// <summary>
        /// session时,用到的32位密钥
        /// </summary>
        public const string secretValue = "YOUR_SECRET";
        /// <summary>
        /// 校验需要使用的一个校验秘钥
        /// </summary>
        public const string appKeyValue = "YOUR_APP_KEY";
        /// <summary>
        /// 获取到的校验秘钥
        /// </summary>
        public static string tokenValue = null;
    }
}
