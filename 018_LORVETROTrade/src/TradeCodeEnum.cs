namespace LORVETRO.Trade
{
    /// <summary>
    /// 交易未得到结果时返回的错误码
    /// </summary>
    public enum TradeCodeEnum
    {
        /// <summary>
        /// 交易无返回数据
        /// </summary>
        NetTradeError = -1,
        /// <summary>
        /// 通讯异常
        /// </summary>
        NetWorkError = -2,
    }
}
