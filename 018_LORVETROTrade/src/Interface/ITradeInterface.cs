using LORVETRO.Trade.Interface.CommonEntry;

namespace LORVETRO.Trade.Interface
{

    /// <summary>
    /// 交易接口
    /// </summary>
    public interface ITradeInterface
    {
        /// <summary>
        /// 访问交易（同步）:IDictionary-IDictionary
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tradeServer"></param>
        /// <param name="tradeCommandCode"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        int ExcTrade<T>(string tradeServer, string tradeCommandCode, System.Collections.Generic.IDictionary<string, object> req, ref T rsp) where T : IResponseEntry;

        /// <summary>
        /// 访问交易（同步）:PostContent-Object
        /// </summary>
        /// <typeparam name="T1"></typeparam>
        /// <typeparam name="T2"></typeparam>
        /// <param name="tradeServer"></param>
        /// <param name="tradeCommandCode"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        int ExcTrade<T1, T2>(string tradeServer, string tradeCommandCode, T1 req, ref T2 rsp) where T1 : IRequestEntry where T2 : IResponseEntry;

        /// <summary>
        /// 访问交易（同步）:PostEntry-Object
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tradeServer"></param>
        /// <param name="tradeCommandCode"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        int ExcTrade<T>(string tradeServer, string tradeCommandCode, object req, ref T rsp) where T : IResponseEntry;
    }
}
