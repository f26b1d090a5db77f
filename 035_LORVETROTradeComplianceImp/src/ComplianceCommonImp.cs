/*
 * Sends the cached appid and token with each request. When a response returns code C00030001, it
 * fetches a new token into the shared static field and sets RetryCount to 1. The constructor calls
 * the token service only while ComplianceTradeConstData.tokenValue is null or empty, and every
 * later InitReq sends whatever the last successful GetToken stored.
 */
using System;
using System.Collections.Generic;
using LORVETRO.Trade.Imp;
using LORVETRO.Trade.Interface;
using LORVETRO.APP.IocFactory;
using SyreTia.Reflex;
using LORVETRO.Trade.Compliance.Entries;

namespace LORVETRO.Trade.ComplianceImp
{
    public class ComplianceCommonImp : TradeImpBase
    {
        /// <summary>
        /// Field initializers run before the constructor body, so tradeImp is already set when the
        /// constructor calls GetToken.
        /// </summary>
        private ITradeInterface tradeImp = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

        public ComplianceCommonImp()
        {
            if (string.IsNullOrEmpty(ComplianceTradeConstData.tokenValue))
            {
                GetToken();
            }
        }

        public override void InitReq(IRequestEntry req)
        {
            base.InitReq(req);
            try
            {
                InstanceAnalyze.Instance.SetInstance(req, "appid", ComplianceTradeConstData.appidValue);
                InstanceAnalyze.Instance.SetInstance(req, "token", ComplianceTradeConstData.tokenValue);
            }
            catch
            {
            }
            RetryCount = 0;
        }

        public override void SaveRspInfo(IResponseEntry rsp)
        {
            if (string.Equals(InstanceAnalyze.Instance.GetPropertyValueRecursion(rsp, "returnCode\\key"), "C00030001"))
            {
                GetToken();
                RetryCount = 1;
                return;
            }
            RetryCount = 0;
        }

        private void GetToken()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            Compliance.Entries.Result<GetTokenRsp> rst = new Compliance.Entries.Result<GetTokenRsp>();
            tradeImp.ExcTrade<Compliance.Entries.Result<GetTokenRsp>>("ComplianceGetTokenService", "getInsideToken", dic, ref rst);
            // The token is replaced only on code C00010000 with data present; on any other outcome
            // the previous value, possibly null, stays and InitReq keeps sending it.
            if (rst != null && string.Equals(rst.returnCode.key, "C00010000") && rst.data != null)
            {
                ComplianceTradeConstData.tokenValue = rst.data.token;
            }
        }
    }
}
