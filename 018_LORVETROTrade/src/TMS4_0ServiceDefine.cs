namespace LORVETRO.Trade
{
    /// <summary>
    /// 交易服务名(与Config/Trade/ServiceManager.xml中的ServiceName一致)
    /// </summary>
    public static class TMS4_0ServiceDefine
    {
        /// <summary>
        /// ERP服务
        /// </summary>
        public const string ERPSERVICE = "ERPService";
    }
}
