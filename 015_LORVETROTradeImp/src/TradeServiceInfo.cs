/*
 * Plain configuration holders. TradeInfo describes one trade call: its endpoint, protocol, request
 * type, timeout, flags and fixed parameters. TradeServiceInfo groups many TradeInfo by string key
 * under one service name and server URL. TradeImpBase reads FullUrl, Protocl, TimeOut, ReqEntry,
 * EntryFile, Accept, parasDic and the two flag properties.
 */
using System.Collections.Generic;

namespace LORVETRO.Trade.Imp
{
    public class TradeInfo
    {
        private string _commandCode;
        public string CommandCode { get { return _commandCode; } set { _commandCode = value; } }

        private string _tradeImp;
        public string TradeImpType { get { return _tradeImp; } set { _tradeImp = value; } }

        private string _tradeImpFile;
        public string TradeImpFile { get { return _tradeImpFile; } set { _tradeImpFile = value; } }

        private string _protocl;
        /// <summary>
        /// TradeImpBase acts only on exactly "post" or "get" here.
        /// </summary>
        public string Protocl { get { return _protocl; } set { _protocl = value; } }

        private string _entryFile;
        public string EntryFile { get { return _entryFile; } set { _entryFile = value; } }

        private string _reqEntry;
        /// <summary>
        /// Type name created by InstanceFactory from EntryFile for each object or dictionary
        /// request; empty means RequestBase.
        /// </summary>
        public string ReqEntry { get { return _reqEntry; } set { _reqEntry = value; } }

        private string _rspEntry;
        public string RspEntry { get { return _rspEntry; } set { _rspEntry = value; } }

        private string _url;
        public string Url { get { return _url; } set { _url = value; } }

        /// <summary>
        /// Requests go to FullUrl, not Url; GET appends its query string, beginning with "?",
        /// directly to this value.
        /// </summary>
        private string _fullUrl;
        public string FullUrl { get { return _fullUrl; } set { _fullUrl = value; } }

        private int _timeOut;
        /// <summary>
        /// Seconds; TradeImpBase multiplies this by 1000, and 0 or less means no timeout argument
        /// is passed.
        /// </summary>
        public int TimeOut { get { return _timeOut; } set { _timeOut = value; } }

        private int _writeLogFlag;
        public int WriteLogFlag { get { return _writeLogFlag; } set { _writeLogFlag = value; } }

        private int _compressFlag;
        public int CompressFlag { get { return _compressFlag; } set { _compressFlag = value; } }

        /// <summary>
        /// Inverted flag: WriteLogFlag 0 turns logging on, and any other value, such as 1 or -1,
        /// turns it off.
        /// </summary>
        public bool IsWriteLog
        {
            get
            {
                if (WriteLogFlag == 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Unlike IsWriteLog, 0 means off here and any non-zero value means on.
        /// </summary>
        public bool IsCompress
        {
            get { 
                if (CompressFlag == 0)
                {
                    return false;
                }
                return true;
            }
        }
        private string _accept;
        /// <summary>
        /// Passed to HttpWebService.SetParas by TradeImpBase.SetTradeInfo.
        /// </summary>
        public string Accept { get { return _accept; } set { _accept = value; } }

        /// <summary>
        /// Public field copied onto each request by InitReq, so values here apply to every call of
        /// this trade.
        /// </summary>
        public Dictionary<string, object> parasDic = new Dictionary<string, object>();
    }

    public class TradeServiceInfo
    {
        private string serviceName;
        public string ServiceName { get { return serviceName; } set { serviceName = value; } }

        private string serverUrl;
        public string ServerUrl { get { return serverUrl; } set { serverUrl = value; } }

        private string configName;
        public string ConfigName { get { return configName; } set { configName = value; } }

        private string entryFile;
        public string EntryFile { get { return entryFile; } set { entryFile = value; } }

        /// <summary>
        /// One TradeInfo per string key; the public field starts as an empty dictionary and is null
        /// only if reassigned.
        /// </summary>
        public Dictionary<string, TradeInfo> TradeDic = new Dictionary<string, TradeInfo>();
    }
}
