namespace LORVETRO.Trade.Interface
{
    public interface ITradeServerConfig
    {
        /// <summary>
        /// 设置地址
        /// </summary>
        /// <param name="serName"></param>
        /// <param name="url"></param>
        void SetTradeServiceUrl(string serName, string url);

        /// <summary>
        /// 获取地址
        /// </summary>
        /// <param name="serName"></param>
        /// <returns></returns>
        string GetTradeServiceUrl(string serName);

        /// <summary>
        /// 获取全相对地址
        /// </summary>
        /// <param name="serName"></param>
        /// <param name="commandCode"></param>
        /// <returns></returns>
        string GetTradeUrl(string serName, string commandCode);
    }
}
