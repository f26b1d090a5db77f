/*
 * Prepares ERP trade requests and checks their responses on top of TradeImpBase, keeping a token
 * from the compliance token service in the shared ComplianceTradeConstData.tokenValue. The
 * constructor and InitReq fetch the token through GetToken whenever it is empty, and InitReq then
 * writes appid, token, storeId and mac into the request. SaveRspInfo reads returnCode from the
 * response: a non-zero value fetches a new token and sets RetryCount to 1, while zero resets it to
 * 0.
 */
using System;
using System.Collections.Generic;

using LORVETRO.Trade.Imp;
using LORVETRO.Trade.Interface;

using LORVETRO.APP.IocFactory;
using LORVETRO.Trade.Compliance;
using LORVETRO.Trade.Compliance.Entries;
using SyreTia.Reflex;
using SyreTia.Log;
using LORVETRO.Trade.ComplianceImp;

namespace LORVETRO.Trade.ERPImp
{
    public class ERPCommonImp : TradeImpBase
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this service is already set when
        /// the constructor calls GetToken.
        /// </summary>
        ITradeInterface tradeImp = TradeIocFactory.GetTradeServiceInstance(false) as ITradeInterface;

        #region 构造函数
        public ERPCommonImp()
        {
            if (string.IsNullOrEmpty(ComplianceTradeConstData.tokenValue))
            {
                GetToken();
            }
        }

        #endregion

        #region 交易前操作
        /// <summary>
        /// 交易前操作
        /// </summary>
        /// <param name="req"></param>

        public override void InitReq(IRequestEntry req)
        {
            base.InitReq(req);

            //添加token验证。
            if (string.IsNullOrEmpty(ComplianceTradeConstData.tokenValue))
            {
                GetToken();
                // GetToken logs failures instead of throwing, so an empty cached token after the
                // call is the only sign that no token was obtained.
                if (string.IsNullOrEmpty(ComplianceTradeConstData.tokenValue))
                {
                    throw new Exception("获取token失败！");
                }
            }
           
            try
            { 
            InstanceAnalyze.Instance.SetInstance(req, "appid", "YOUR_APP_ID");
            InstanceAnalyze.Instance.SetInstance(req, "token", ComplianceTradeConstData.tokenValue);
            // int.Parse throws if storeID is null or not numeric; the catch logs that exception
            // and rethrows it to the caller.
            InstanceAnalyze.Instance.SetInstance(req, "storeId", int.Parse(RequestCachData.Instance.storeID));
            InstanceAnalyze.Instance.SetInstance(req, "mac", RequestCachData.Instance.MacId);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("ERP 设置请求参数失败 e={0}", ex), PelveNoTypeEnum.Error);
                throw;
            }
            this.RetryCount = 0;
        }
        #endregion

        #region 交易后操作
        /// <summary>
        /// 交易后操作
        /// </summary>
        /// <param name="rsp"></param>
        public override void SaveRspInfo(IResponseEntry rsp)
        {
            // 检查 returnCode
            if ((int)InstanceAnalyze.Instance.GetPropertyValueRecursion(rsp, "returnCode") != 0)
            {
                // The cached token is replaced only if this refresh succeeds, so a later InitReq
                // reads either the new token or the old one.
                GetToken();

                //设置重试次数
                RetryCount = 1;

                return;
            }

            // 清空重试次数
            RetryCount = 0;
        }
        #endregion


        #region 获取合规子系统token
        /// <summary>
        /// 获取合规子系统token
        /// </summary>
        private void GetToken()
        {
            Dictionary<string, object> inDic = new Dictionary<string, object>();

            Compliance.Entries.Result<GetTokenRsp> result = new Compliance.Entries.Result<GetTokenRsp>();

            try
            {
                //调普通token交易
                tradeImp.ExcTrade("ComplianceGetTokenService", "getInsideToken", inDic, ref result);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("ERP 获取token失败 e={0}", ex), PelveNoTypeEnum.Error);
            }

            // A token is stored only for key C00010000 with data present; any other key, a null
            // result or an exception leaves the cached value as it was, even if empty.
            if ((result != null)
                && (result.returnCode != null)
                && string.Equals(result.returnCode.key, "C00010000")
                && (result.data != null))
            {
                ComplianceTradeConstData.tokenValue = result.data.token;
            }

        }
        #endregion
    }
}
