/*
 * Works the same way as ComplianceCommonImp, except that return codes C00010005 and C00010006
 * trigger a new token fetch and set RetryCount to 1. It uses the same static token, so a token
 * fetched here is also what ComplianceCommonImp sends, and the other way round. The constructor
 * fetches only while that token is null or empty.
 */
using System;
using System.Collections.Generic;
using LORVETRO.Trade.Imp;
using LORVETRO.Trade.Interface;
using SyreTia.Reflex;
using SyreTia.Utility;
using System.Security.Cryptography;
using LORVETRO.Trade.Compliance.Entries;
using LORVETRO.APP.IocFactory;

namespace LORVETRO.Trade.ComplianceImp
{
    public class MedicalInsuranceGetTokenImp : TradeImpBase
    {
        private ITradeInterface tradeImp = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

        public MedicalInsuranceGetTokenImp()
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
            string code=InstanceAnalyze.Instance.GetPropertyValueRecursion(rsp, "returnCode\\key") as string;
            if (string.Equals(code, "C00010005")
                || string.Equals(code, "C00010006"))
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
            Compliance.Entries.Result<GetTokenRsp> rst=new Compliance.Entries.Result<GetTokenRsp>();
            // The parameter dictionary is empty, so this call adds no parameters of its own;
            // rst is passed by ref: the trade manager refuses a null one, and ExcTrade may
            // replace the instance created above with the response it reads.
            tradeImp.ExcTrade<Compliance.Entries.Result<GetTokenRsp>>("ComplianceGetTokenService", "getInsideToken", dic, ref rst);
            if (rst != null && string.Equals(rst.returnCode.key, "C00010000") && rst.data != null)
            {
                ComplianceTradeConstData.tokenValue = rst.data.token;
            }
        }
    }
}
