namespace LORVETRO.Trade
{
    /// <summary>
    /// 交易执行结果(ExcTrade的返回值)
    /// </summary>
    public enum TradeServiceErrorEnum
    {
        /// <summary>
        /// 成功
        /// </summary>
        SUCCESS = 0,
    }
}
