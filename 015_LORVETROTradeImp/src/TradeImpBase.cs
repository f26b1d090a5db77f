/*
 * Runs a configured trade call over HTTP. SetTradeInfo stores the TradeInfo and passes its Accept
 * value to the shared HttpWebService. ExcTrade then builds or takes a request entry and fills it
 * from the configured parameter dictionary. It sends the entry by POST as a body or by GET as a
 * query string, chosen by TradeInfo.Protocl. The response comes back through a ref argument,
 * SaveRspInfo is a hook after each call, and a positive RetryCount triggers one repeat.
 */
using System;
using System.Collections.Generic;
using SyreTia.Reflex;
using LORVETRO.Trade.HttpWebServiceImp;
using LORVETRO.Trade.Interface;
using System.Text;
using LORVETRO.Trade.Interface.CommonEntry;

namespace LORVETRO.Trade.Imp
{
    public class TradeImpBase
    {
        /// <summary>
        /// Set by derived classes; ExcTrade reads it after the first attempt, and any positive
        /// value, whether 1 or 5, causes exactly one more attempt before it is reset to 0.
        /// </summary>
        protected int RetryCount { get; set; }
        /// <summary>
        /// Null until SetTradeInfo runs; every request path dereferences it, so calling ExcTrade
        /// first throws NullReferenceException.
        /// </summary>
        protected TradeInfo _tradeInfo;
        /// <summary>
        /// One HttpWebService per instance, shared by every GET and POST this object sends and
        /// configured through SetParas in SetTradeInfo.
        /// </summary>
        protected HttpWebService httpWebServiceImp = new HttpWebService();

        public void SetTradeInfo(TradeInfo info)
        {
            _tradeInfo=info;
            // The Accept value goes in under the key GetPropertyName yields for TradeInfo.Accept;
            // each call of SetTradeInfo passes a new dictionary.
            var paras=new Dictionary<string,object>();
            paras.Add(InstanceAnalyze.GetPropertyName<TradeInfo>(p => p.Accept), info.Accept);
            httpWebServiceImp.SetParas(paras);
        }

        #region 交易前台接口

        protected void GetHttpDataDeal<T>(IRequestEntry req, ref T rsp) where T : IResponseEntry
        {
            // InitReq runs first so values from the configured parasDic are on the request before
            // its properties are turned into the query string.
            InitReq(req);
            var urlPara = GetParaUrl(GetParaDic(req));
            string fullUrl = _tradeInfo.FullUrl + urlPara;
            // TimeOut is in seconds and is passed in milliseconds, so 30 becomes 30000; zero or
            // negative uses the overload without a timeout argument.
            if (_tradeInfo.TimeOut > 0)
            {
                httpWebServiceImp.GetHttpData(fullUrl, ref rsp, _tradeInfo.IsWriteLog, _tradeInfo.IsCompress,
                _tradeInfo.TimeOut*1000);
            }
            else
            {
                httpWebServiceImp.GetHttpData(fullUrl, ref rsp, _tradeInfo.IsWriteLog, _tradeInfo.IsCompress);
            }
            // Called after the HTTP call returns, so an override sees the filled response.
            SaveRspInfo(rsp);
        }


        protected void PostHttpDataDeal<T>(IRequestEntry req, ref T rsp) where T : IResponseEntry
        {
            InitReq(req);
            // Same preparation as the GET path, but the whole request object goes to FullUrl and
            // no query string is built.
            if (_tradeInfo.TimeOut > 0)
            {
                httpWebServiceImp.PostHttpData(_tradeInfo.FullUrl, req, ref rsp, _tradeInfo.IsWriteLog,
                _tradeInfo.IsCompress, _tradeInfo.TimeOut * 1000);
            }
            else
            {
                httpWebServiceImp.PostHttpData(_tradeInfo.FullUrl, req, ref rsp, _tradeInfo.IsWriteLog,
                _tradeInfo.IsCompress);
            }
            SaveRspInfo(rsp);
        }

        protected string GetParaUrl(IDictionary<string, object> req)
        {
            // Null or empty input gives an empty string, so the GET goes to FullUrl with no
            // question mark.
            if (req == null || req.Count == 0)
            {
                return "";
            }
            // Only the first pair skips the ampersand: {a=1, b="x y"} yields "?a=1&b=x%20y".
            // Values are escaped with Uri.EscapeDataString, while keys are appended as they are.
            bool isFrist = true;
            var urlPara = new StringBuilder("?");
            foreach (var item in req)
            {
                if (isFrist)
                {
                    isFrist = false;
                    urlPara.Append(item.Key);
                    urlPara.Append("=");
                    urlPara.Append(Uri.EscapeDataString(item.Value.ToString()));
                }
                else
                {
                    urlPara.Append("&");
                    urlPara.Append(item.Key);
                    urlPara.Append("=");
                    urlPara.Append(Uri.EscapeDataString(item.Value.ToString()));
                }
            }
            return urlPara.ToString();
        }

        #endregion 交易前台接口

        #region 参数处理

        protected Dictionary<string, object> GetParaDic(IRequestEntry req)
        {
            // Source of the GET query pairs; GetParaUrl appends them in this dictionary's
            // enumeration order.
            return InstanceAnalyze.Instance.GetPropertiesDic(req);
        }

        #endregion 参数处理

        /// <summary>
        /// Virtual so derived classes can change how configuration values are put on the request;
        /// both HTTP paths call it before sending.
        /// </summary>
        public virtual void InitReq(IRequestEntry req)
        {
            //根据服务配置赋值
            InstanceAnalyze.Instance.SetInstanceByDic(_tradeInfo.parasDic, req);
        }

        /// <summary>
        /// Empty hook, called with every response from both HTTP paths; override it to record data
        /// from the response.
        /// </summary>
        public virtual void SaveRspInfo(IResponseEntry rsp)
        {

        }

        /// <summary>
        /// Builds the outgoing entry from configuration rather than from req's type. The ReqEntry
        /// type name is created from EntryFile, and RequestBase is used if the name is empty or the
        /// created object is null or not an IRequestEntry.
        /// </summary>
        protected virtual int ExcTradePvt<T1,T2>(T1 req, ref T2 rsp)
            where T2 : IResponseEntry
        {
            IRequestEntry reqEntry = null;
            if (!string.IsNullOrEmpty(_tradeInfo.ReqEntry))
            {
               reqEntry =  InstanceFactory.Instance.CreateInstance(_tradeInfo.ReqEntry, _tradeInfo.EntryFile, true) as IRequestEntry;
            }
            if (reqEntry == null)
            {
                reqEntry = new RequestBase();
            }
            // A null req sends the bare entry; a dictionary is copied by key, and any other object
            // is copied by its properties.
            if (req != null)
            {
                if (req is IDictionary<string, object>)
                {
                    InstanceAnalyze.Instance.SetInstanceByDic(req as IDictionary<string, object>, reqEntry);
                }
                else
                {
                    InstanceAnalyze.Instance.SetInstance(req,reqEntry);
                }
            }
            
            // Protocl is compared case-sensitively, so "POST" or "Get" matches neither branch;
            // then nothing is sent, rsp is left as passed and 0 is still returned.
            if (string.Equals(_tradeInfo.Protocl, "post"))
            {
                PostHttpDataDeal(reqEntry, ref rsp);
            }
            else if (string.Equals(_tradeInfo.Protocl, "get"))
            {
                GetHttpDataDeal(reqEntry, ref rsp);
            }
            return 0;
        }

        protected virtual int ExcTradePrivate<T1, T2>(T1 req, ref T2 rsp)
            where T1 : IRequestEntry
            where T2 : IResponseEntry
        {
            // Sends req as given, without the ReqEntry type; -101 is returned only for a null
            // request on POST.
            if (string.Equals(_tradeInfo.Protocl, "post"))
            {
                if (req == null)
                {
                    return -101;
                }
                PostHttpDataDeal(req, ref rsp);
            }
            else if (string.Equals(_tradeInfo.Protocl, "get"))
            {
                GetHttpDataDeal(req, ref rsp);
            }
            return 0;
        }

        public int ExcTrade<T1,T2>(T1 req, ref T2 rsp)
            where T1 : IRequestEntry
            where T2 : IResponseEntry
        {
            // The second attempt's code replaces the first; RetryCount is cleared before retrying,
            // so a retry cannot trigger another.
            int rescode = 0;
            rescode = ExcTradePrivate(req, ref rsp);
            if (RetryCount > 0)
            {
                RetryCount = 0;
                rescode = ExcTradePrivate(req, ref rsp);
            }
            return rescode;
        }

        public int ExcTrade<T>(object req,ref T rsp)
            where T : IResponseEntry
        {
            int rescode = 0;
            // An IRequestEntry argument binds to the two-type overload instead, as its inferred
            // exact type beats object; this overload handles other objects through ExcTradePvt's
            // copy into a configured entry.
            rescode = ExcTradePvt(req, ref rsp);
            if (RetryCount > 0)
            {
                RetryCount = 0;
                rescode = ExcTradePvt(req, ref rsp);
            }
            return rescode;
        }

        public int ExcTrade<T>(IDictionary<string, object> req,ref T rsp)
            where T : IResponseEntry
        {
            int rescode = 0;
            // Picked over the object overload for dictionary arguments; it behaves the same, since
            // ExcTradePvt tests for IDictionary itself.
            rescode = ExcTradePvt(req, ref rsp);
            if (RetryCount > 0)
            {
                RetryCount = 0;
                rescode = ExcTradePvt(req, ref rsp);
            }
            return rescode;
        }

       
    }
}
