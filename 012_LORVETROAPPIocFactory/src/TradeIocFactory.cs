/*
 * Shortcut that fetches the trade service entry from BuildFactory using fixed module and instance
 * names; it returns null if that entry is not configured.
 */
namespace LORVETRO.APP.IocFactory
{
    /// <summary>
    /// 交易中心的模块配置获取
    /// </summary>
    public static class TradeIocFactory
    {
        #region 交易本身需要用到的内核变量
        /// <summary>
        /// 获取交易中心主模块
        /// </summary>
        /// <param name="isNew"></param>
        /// <returns></returns>
        public static object GetTradeServiceInstance(bool isNew = false)
        {
            return BuildFactory.Instance.GetInstance("TradeModule", "tradeService", isNew);
        }
        #endregion
    }
}
