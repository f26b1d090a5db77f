namespace Fendavel.API.ConsultSDK
{
    /// <summary>
    /// 咨询SDK用的字符串常量
    /// </summary>
    public static class ConstString
    {
        /// <summary>
        /// 后台服务的交易标签
        /// </summary>
        public const string WebServiceTagName = "APPMWebService";
    }
}
