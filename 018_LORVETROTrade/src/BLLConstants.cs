namespace LORVETRO.Trade
{
    /// <summary>
    /// 交易命令码(与Config/Trade中的CommandCode一致)
    /// </summary>
    public static class BLLConstants
    {
        /// <summary>
        /// 服务器校时
        /// </summary>
        public const string TIMECALIBRATION = "timeCalibration";

        /// <summary>
        /// ERP 获取门店开放费用
        /// </summary>
        public const string ERP_GETSTORECOST = "getStoreCost";

        /// <summary>
        /// ERP 获取门店月结、赊销配置
        /// </summary>
        public const string ERP_GETMONTHLYBILL = "getMonthlyBill";
    }
}
