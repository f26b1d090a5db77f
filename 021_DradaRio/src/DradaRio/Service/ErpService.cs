/*
 * Wraps calls to the ERP back end through the trade interface that TradeIocFactory returns, always
 * under the service name in SERVICE_NAME. CallService is the general path: it runs one command,
 * logs failures, and folds transport errors, a missing response and exceptions into one integer
 * code. getYibaoStorePay builds its own request from the cached store id and returns the raw
 * response object instead of a code.
 */
using LORVETRO.APP.IocFactory;
using SyreTia.Log;
using LORVETRO.Trade.ERP.Entries.RequestEntry;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using System;

namespace DradaRio.Service
{
    public class ErpService
    {
        private static ErpService instance;
        private static object SyncRoot = new Object();
        public const string SERVICE_NAME = "ERPService";
        public static ErpService Instance
        {
            get
            {
                // Creation happens while SyncRoot is held, so concurrent first calls still end up
                // sharing one instance.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        System.Threading.Interlocked.CompareExchange<ErpService>(ref instance, new ErpService(), null);
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// 调用服务
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="commondName"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <returns></returns>
        public int CallService<T>(string commondName, IRequestEntry req, ref ERPResult<T> rsp)
        {
            try
            {
                // The checks run in this order. A nonzero code from ExcTrade is returned
                // unchanged. A null rsp gives -1002. Otherwise rsp.returnCode is returned, and it
                // is logged when nonzero. Any exception gives -1001. So 0 means the transport
                // succeeded and the ERP reported success.
                var ret = (TradeIocFactory.GetTradeServiceInstance(false)
                    as ITradeInterface).ExcTrade(SERVICE_NAME, commondName, req, ref rsp);
                if (ret != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("{0} {1} rcode={2}", SERVICE_NAME, commondName, ret), PelveNoTypeEnum.TRACE);

                    return ret;
                }

                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog("ERPService " + commondName + " rsp == null", PelveNoTypeEnum.TRACE);

                    return -1002;
                }

                if (rsp.returnCode != 0)
                {
                    PelveNo.Instance.WriteLog(string.Format("{0} {1} rsp.resultCode={2} rsp.msg={3}",
                                    SERVICE_NAME, commondName, rsp.returnCode, rsp.msg),
                                    PelveNoTypeEnum.TRACE);
                    return rsp.returnCode;
                }
                else
                {
                    return rsp.returnCode;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ERPService " + commondName + " 异常", ex, PelveNoTypeEnum.TRACE);

                return -1001;
            }
        }
        /// <summary>
        /// 获取购药方式
        /// </summary>
        /// <returns></returns>
        public ERPResult<object> getYibaoStorePay()
        {
            // storeId is read from RequestCachData's cached store id, so that cache must be filled
            // before this call.
            GetYibaoStorePayRequest req = new GetYibaoStorePayRequest()
            {
                storeId=LORVETRO.Trade.RequestCachData.Instance.storeIDLong,
            };
            string commondName = "getYibaoStorePay";

            ERPResult<object> rsp = new ERPResult<object>();
            try
            {
                int ret = (TradeIocFactory.GetTradeServiceInstance(false)
               as ITradeInterface).ExcTrade(SERVICE_NAME, commondName, req, ref rsp);
                // Only the transport code is checked here, not rsp.returnCode, so callers must
                // inspect that themselves. A nonzero transport code or an exception yields null.
                if (ret == 0)
                    return rsp;

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ERPService " + commondName + " 异常", ex, PelveNoTypeEnum.TRACE);
            }
            return null;
        }
    }
}
