/*
 * Resolves a service name and command code to an implementation object and runs the trade through
 * it. The constructor loads configuration once and keeps ConfigReader's dictionary. Each ExcTrade
 * overload follows the same path: check the response object, find the service and its TradeInfo
 * (setting FullUrl from ServerUrl plus Url), create the implementation, hand it the TradeInfo,
 * then delegate. It returns -15 for a null response and -1 when nothing resolves. Exceptions are
 * logged and rethrown. A service with an empty ServerUrl resolves no trades until
 * SetTradeServiceUrl fills it.
 */
using System;
using System.Collections.Generic;
using LORVETRO.Trade.Interface;
using SyreTia.Reflex;
using LORVETRO.Trade.Imp;
using SyreTia.Log;

namespace LORVETRO.Trade.TradeManager
{     
    public class TradeManager : ITradeInterface, ITradeServerConfig
    {
        /// <summary>
        /// This is the same instance held by configReader, so URL changes made here are seen
        /// through both.
        /// </summary>
        private Dictionary<string, TradeServiceInfo> TradeServiceDic;
        private ConfigReader configReader;

        public TradeManager()
        {
            configReader = new ConfigReader();
            configReader.Init();
            TradeServiceDic = configReader.TradeServiceDic;
        }

        private TradeServiceInfo GetServiceInfo(string serName)
        {
            TradeServiceInfo tInfo = null;
            // An unknown name leaves tInfo null, and callers treat null as "no such service".
            TradeServiceDic.TryGetValue(serName, out tInfo);
            return tInfo;
        }

        private TradeInfo GetTradeInfo(string tradeCommandCode, TradeServiceInfo ser)
        {
            TradeInfo tInfo = null;
            string baseUrl = ser.ServerUrl;
            ser.TradeDic.TryGetValue(tradeCommandCode, out tInfo);
            if (tInfo != null)
            {
                // Plain concatenation with no separator added: ServerUrl "A/" and Url "b" give
                // "A/b". The result is written onto the shared TradeInfo on every lookup.
                string url = baseUrl + tInfo.Url;
                tInfo.FullUrl = url;

                tInfo.EntryFile = ser.EntryFile;
            }

            return tInfo;
        }

        private TradeImpBase GetTradeImp(TradeInfo info)
        {
            TradeImpBase impObj = null;
            // An empty type name, or the base type's own name, builds TradeImpBase directly
            // without going through InstanceFactory.
            if (string.IsNullOrEmpty(info.TradeImpType) || info.TradeImpType.Equals("LORVETRO.Trade.Imp.TradeImpBase"))
            {
                impObj = new TradeImpBase();
            }
            else
            {
                // The "as" cast yields null if the created object is not a TradeImpBase, and the
                // caller treats that as failure.
                impObj = InstanceFactory.Instance.CreateInstance(info.TradeImpType, info.TradeImpFile) as TradeImpBase;
            }

            return impObj;
        }

        private TradeImpBase GetTradeImp(string tradeServer, string tradeCommandCode)
        {
            if (string.IsNullOrEmpty(tradeServer))
            {
                PelveNo.Instance.WriteLog(string.Format("TradeManager GetTradeImp tradeServer: {0} is IsNullOrEmpty!", tradeServer));
                return null;
            }

            if (string.IsNullOrEmpty(tradeCommandCode))
            {
                PelveNo.Instance.WriteLog(string.Format("TradeManager GetTradeImp tradeCommandCode: {0} is IsNullOrEmpty!", tradeCommandCode));
                return null;
            }

            TradeServiceInfo sInfo = this.GetServiceInfo(tradeServer);
            // This returns null without logging, so an unknown service or a missing ServerUrl
            // surfaces only as the caller's -1 log.
            if (sInfo == null || string.IsNullOrEmpty(sInfo.ServerUrl))
            {
                return null;
            }

            TradeInfo tInfo = this.GetTradeInfo(tradeCommandCode, sInfo);
            if (tInfo == null)
            {
                PelveNo.Instance.WriteLog(string.Format("TradeManager GetTradeImp tradeCommandCode: {0} not found TradeInfo!", tradeCommandCode));
                return null;
            }

            // Whether this call is logged is a per-trade setting read from the trade's XML
            // attributes.
            if (tInfo.IsWriteLog)
            {
                PelveNo.Instance.WriteLog(string.Format("TradeManager GetTradeImp tradeServer: {0}; tradeCommandCode : {1}!", tradeServer, tradeCommandCode));
            }

            // A new implementation object is created on every call.
            TradeImpBase impObj = this.GetTradeImp(tInfo);
            if (impObj == null)
            {
                return null;
            }

            // The implementation receives the TradeInfo, including the FullUrl computed just
            // above, before it is returned.
            impObj.SetTradeInfo(tInfo);
            return impObj;                      
        }

        public int ExcTrade<T>(string tradeServer, string tradeCommandCode, IDictionary<string, object> req, ref T rsp) where T : IResponseEntry
        {
            try
            {
                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 传入返回数据对象为空!", tradeCommandCode, tradeServer));
                    // -15 marks a missing response object. It is checked before any lookup, so
                    // configuration is never consulted in that case.
                    return -15;
                }

                TradeImpBase impObj = this.GetTradeImp(tradeServer, tradeCommandCode);
                if (impObj != null)
                {                    
                    // The implementation's return code is passed through unchanged.
                    return impObj.ExcTrade(req, ref rsp);
                }

                PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 获取交易执行对象为空!", tradeCommandCode, tradeServer));
                return -1;
            }
            catch(Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 发生异常:{2}", tradeCommandCode, tradeServer, ex.Message));
                // Only ex.Message is logged here, and the exception still propagates to the
                // caller.
                throw ex;
            }
        }

        /// <summary>
        /// This overload takes a typed request and otherwise follows the same checks and return
        /// codes as the dictionary-based one.
        /// </summary>
        public int ExcTrade<T1, T2>(string tradeServer, string tradeCommandCode, T1 req, ref T2 rsp)
            where T1 : IRequestEntry
            where T2 : IResponseEntry
        {
            try
            {
                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 传入返回数据对象为空!", tradeCommandCode, tradeServer));
                    return -15;
                }
                TradeImpBase impObj = this.GetTradeImp(tradeServer, tradeCommandCode);
                if (impObj != null)
                {
                    return impObj.ExcTrade<T1, T2>(req, ref rsp);
                }

                PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 获取交易执行对象为空!", tradeCommandCode, tradeServer));
                return -1;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 发生异常:{2}", tradeCommandCode, tradeServer, ex.Message));
                throw ex;
            }
        }

        /// <summary>
        /// This overload takes an untyped request object. It uses the same checks and return codes
        /// as the other overloads.
        /// </summary>
        public int ExcTrade<T>(string tradeServer, string tradeCommandCode, object req, ref T rsp) where T : IResponseEntry
        {
            try
            {
                if (rsp == null)
                {
                    PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 传入返回数据对象为空!", tradeCommandCode, tradeServer));
                    return -15;
                }

                TradeImpBase impObj = this.GetTradeImp(tradeServer, tradeCommandCode);
                if (impObj != null)
                {
                    return impObj.ExcTrade(req, ref rsp);
                }

                PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 获取交易执行对象为空!", tradeCommandCode, tradeServer));
                return -1;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("服务：{1}; 接口: {0} 发生异常:{2}", tradeCommandCode, tradeServer, ex.Message));
                throw ex;
            }
        }

        public void SetTradeServiceUrl(string serName, string url)
        {
            TradeServiceInfo sInfo = GetServiceInfo(serName);
            // The URL is set only when the current one is empty, so a configured ServerUrl is
            // never overwritten, and an unknown service is ignored.
            if (sInfo != null && string.IsNullOrEmpty(sInfo.ServerUrl))
            {
                sInfo.ServerUrl = url;
                PelveNo.Instance.WriteLog(string.Format("TradeManager SetTradeServiceUrl is called, serName={0}, url = {1}", serName, url));
            }
        }

        public string GetTradeServiceUrl(string serName)
        {
            TradeServiceInfo sInfo = GetServiceInfo(serName);
            if (sInfo != null)
            {
                return sInfo.ServerUrl;
            }

            // Returns null for an unknown service.
            return null;
        }


        public string GetTradeUrl(string serName, string commandCode)
        {
            string url = null;
            TradeServiceInfo sInfo = GetServiceInfo(serName);
            if (sInfo != null)
            {
                TradeInfo tInfo = GetTradeInfo(commandCode, sInfo);
                if (tInfo != null)
                {
                    // Returns the trade's relative Url, not FullUrl. The GetTradeInfo call above
                    // still rewrites FullUrl on the TradeInfo.
                    url = tInfo.Url;
                }
            }

            return url;
        }

    }
}
