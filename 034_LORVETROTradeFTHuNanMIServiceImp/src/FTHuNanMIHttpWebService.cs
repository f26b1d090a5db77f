/*
 * Sends JSON requests over HTTP to endpoints listed in an XML config file, and offers helpers that
 * build sorted parameter strings. A single shared instance loads the config lazily on the first
 * Call, mapping each command code to a TradeInfo whose relative Url is appended to the static
 * baseUrl. Call looks up the command, fills in a default timeout and hands off to PostHttpData.
 * PostHttpData serializes the parameter object, adds caller headers, undoes gzip or deflate
 * encoding and parses the reply with Json.NET. GetHttpData does the same for GET requests, and
 * filterParam and sortParams prepare key=value strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using SyreTia.Log;
using SyreTia.Reflex;
using SyreTia.Utility;
using LORVETRO.Trade.Imp;
using Newtonsoft.Json;

namespace LORVETRO.Trade.FTHuNanMIServiceImp
{
    public class FTHuNanMIHttpWebService
    {
        /// <summary>
        /// Created at most once, by the Instance getter.
        /// </summary>
        private static FTHuNanMIHttpWebService instance;
        private readonly string strServicePath = "Config\\Trade\\Services\\FTHuNanMIService.xml";
        private static object SyncRoot = new object();
        /// <summary>
        /// Read only inside ReadConfig, so it must be set before the first Call; later changes do
        /// not reach an already loaded config.
        /// </summary>
        public static string baseUrl;
        /// <summary>
        /// Stays null until ReadConfig finishes without error; Call retries the load while it is
        /// null.
        /// </summary>
        private TradeServiceInfo serInfo;

        public static FTHuNanMIHttpWebService Instance
        {
            get
            {
                // Checking and creating under the lock means concurrent first callers all get the
                // same instance.
                lock (SyncRoot)
                {
                    if (instance == null)
                        Interlocked.CompareExchange(ref instance, new FTHuNanMIHttpWebService(), null);
                }
                return instance;
            }
        }

        public void Call<T3>(string commandCode, object param, ref T3 result, Dictionary<string, string> headers)
        {
            // ReadConfig logs and swallows its own errors, leaving serInfo null, so a failed load
            // surfaces as the exception below.
            if (serInfo == null) ReadConfig();
            if (serInfo == null || serInfo.TradeDic == null)
                throw new Exception("读取配置文件失败");
            TradeInfo tradeInfo = null;
            if (serInfo.TradeDic.ContainsKey(commandCode)) tradeInfo = serInfo.TradeDic[commandCode];
            if (tradeInfo == null)
                throw new Exception("没有读取到'" + commandCode + "'接口的配置信息");
            // A zero or negative timeout becomes 30000 ms, written into the cached TradeInfo so
            // later calls for this command reuse it.
            if (tradeInfo.TimeOut <= 0)
                tradeInfo.TimeOut = 30000;
            PostHttpData(GetFullHttpUrl(tradeInfo), param, ref result, tradeInfo.IsWriteLog, tradeInfo.IsCompress,
                tradeInfo.TimeOut, headers);
        }

        public void GetHttpData<T>(string httpUrl, ref T result, bool isWriteLog, bool isCompress, int timeOut = 15000)
        {
            try
            {
                if (isWriteLog)
                    PelveNo.Instance.WriteLog("GetHttpData requrl: " + httpUrl, PelveNoTypeEnum.Trace);
                HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(httpUrl);
                // The same value bounds both connecting and reading the response body, in
                // milliseconds.
                httpWebRequest.ReadWriteTimeout = timeOut;
                httpWebRequest.Timeout = timeOut;
                httpWebRequest.Method = WebRequestMethods.Http.Get;
                if (isCompress)
                    httpWebRequest.Headers.Add("Accept-Encoding", "gzip");
                HttpWebResponse httpWebResponse = (HttpWebResponse) httpWebRequest.GetResponse();
                Stream responseStream;
                // Decompression follows the response's Content-Encoding header, not isCompress, so
                // a server that compresses unasked is still decoded.
                if (httpWebResponse.ContentEncoding.ToLower().Contains("gzip"))
                    responseStream = new GZipStream(httpWebResponse.GetResponseStream(), CompressionMode.Decompress);
                else if (httpWebResponse.ContentEncoding.ToLower().Contains("deflate"))
                    responseStream = new DeflateStream(httpWebResponse.GetResponseStream(), CompressionMode.Decompress);
                else
                    responseStream = httpWebResponse.GetResponseStream();

                StreamReader streamReader = new StreamReader(responseStream);
                string strRsb = streamReader.ReadToEnd();
                if (isWriteLog)
                    PelveNo.Instance.WriteLog("GetHttpData rsbData: " + strRsb, PelveNoTypeEnum.Trace);
                DataContractJsonSerializer instance2 = new DataContractJsonSerializer(typeof(T));
                // The text is re-encoded as UTF-16 bytes, which DataContractJsonSerializer detects
                // and reads.
                MemoryStream memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(strRsb));
                result = (T) instance2.ReadObject(memoryStream);
                responseStream.Close();
                streamReader.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including a timeout or a parse error, is rethrown with the URL in
                // the message and the original as inner exception.
                throw new Exception("调用" + httpUrl + "失败,内部异常：" + ex.Message, ex);
            }
        }

        public void PostHttpData<T2>(string httpUrl, object param, ref T2 result, bool isWriteLog, bool isCompress, int timeOut, Dictionary<string, string> headers)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(httpUrl);
                httpWebRequest.Timeout = timeOut;
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json;charset=UTF-8";
                if (isCompress) httpWebRequest.Headers.Add("Accept-Encoding", "gzip");
                // Entries with a null or empty key are skipped; a null or empty dictionary adds
                // nothing.
                KeyValuePair<string, string>[] headersList = headers != null ? headers.ToArray() : null;
                if (headersList != null && headersList.Length > 0)
                {
                    for (int i = 0; i < headersList.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(headersList[i].Key))
                        {
                            httpWebRequest.Headers.Add(headersList[i].Key, headersList[i].Value);
                        }
                    }
                }
                // A null param sends the POST with no body at all.
                if (param != null)
                {
                    DataContractJsonSerializer webRequest =
                        new DataContractJsonSerializer(param.GetType());
                    MemoryStream memoryStream = new MemoryStream();
                    webRequest.WriteObject(memoryStream, param);
                    // This string is only for logging; the bytes actually sent come from the
                    // memory stream.
                    string strReqData = Encoding.UTF8.GetString(memoryStream.ToArray());
                    if (isWriteLog)
                        PelveNo.Instance.WriteLog("PostHttpData reqData: " + strReqData, PelveNoTypeEnum.Trace);
                    // ContentLength has to be set before GetRequestStream is opened.
                    httpWebRequest.ContentLength = memoryStream.Length;
                    using (Stream requestStream = httpWebRequest.GetRequestStream())
                    {
                        // GetBuffer can return more bytes than were written, so the count is
                        // limited to the stream's length.
                        requestStream.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                        requestStream.Close();
                        memoryStream.Close();
                    }
                }

                HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                Stream responseStream = null;
                if (response.ContentEncoding.ToLower().Contains("gzip"))
                    responseStream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
                else if (response.ContentEncoding.ToLower().Contains("deflate"))
                    responseStream = new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress);
                else
                    responseStream = response.GetResponseStream();

                StreamReader readStream = new StreamReader(responseStream);
                try
                {
                    string strResponseRsb = readStream.ReadToEnd();
                    if (isWriteLog)
                        PelveNo.Instance.WriteLog("PostHttpData rsbData: " + strResponseRsb, PelveNoTypeEnum.Trace);
                    // An empty reply leaves result holding whatever value the caller passed in.
                    if (!string.IsNullOrEmpty(strResponseRsb))
                    {
                        result = JsonConvert.DeserializeObject<T2>(strResponseRsb);
                    }
                }
                finally
                {
                    // Runs whether parsing succeeds or not, releasing the connection.
                    responseStream.Close();
                    readStream.Close();
                    response.Close();
                }

            }
            catch (Exception ex)
            {
                throw new Exception("调用" + httpUrl + "失败,内部异常：" + ex.Message, ex);
            }
        }

        public void ReadConfig()
        {
            try
            {
                //读取xml
                TradeServiceInfo newInfo = new TradeServiceInfo();
                ReadTradeConfig(newInfo);
                // The server address is copied once here, at load time.
                newInfo.ServerUrl = baseUrl;
                // Assigned only after every entry has been parsed, so a half-read config is never
                // seen; a duplicate command code makes Add throw, and the whole load is logged as
                // failed.
                serInfo = newInfo;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(this.GetType().FullName + " error: " + ex.ToString(), PelveNoTypeEnum.Error);
            }
        }

        private void ReadTradeConfig(TradeServiceInfo serInfo)
        {
            XDocument xDoc =
                XmlDeal.GetXDocument(AppDirectory.GetBaseDir(true) + strServicePath);
            XElement xe =
                  XmlDeal.GetXElement(xDoc, "tradeNodes");
            // Every child element of tradeNodes becomes one TradeInfo, with its properties set
            // from that element by SetXmlInstance.
            List<XElement> lst = xe.Elements().ToList();
            for (int i = 0; i < lst.Count; i++)
            {
                TradeInfo info = new TradeInfo();
                InstanceAnalyze.Instance.SetXmlInstance(lst[i], info);
                // Each entry gets the EntryFile of the service info it is being added to.
                info.EntryFile = serInfo.EntryFile;
                serInfo.TradeDic.Add(info.CommandCode, info);
            }
        }

        //组装成完整的requrl
        private string GetFullHttpUrl(TradeInfo tradeInfo)
        {
            // Both parts are joined with no separator added, so ServerUrl "base/" and Url "query"
            // give "base/query".
            if (string.IsNullOrEmpty(serInfo.ServerUrl))
                throw new Exception("FTHuNanMIService 服务地址缺失");
            if (string.IsNullOrEmpty(tradeInfo?.Url))
                throw new Exception("FTHuNanMIService " + tradeInfo?.Url + " 接口地址缺失");
            return serInfo.ServerUrl + tradeInfo.Url;
        }

        /// <summary>
        /// 过滤源集合中的数据
        /// key== "sign"或者value为null是都不会加入新集合
        /// </summary>
        /// <param name="paramDic">需要过滤的集合</param>
        /// <returns>被过滤的新集合</returns>
        public static Dictionary<string, string> filterParam(Dictionary<string, string> paramDic)
        {
            // Always returns a new dictionary, never null. For example, {a:"1", sign:"x", b:null}
            // gives {a:"1"}; the "sign" match is case-sensitive.
            Dictionary<string, string> pDic = new Dictionary<string, string>();
            if (paramDic == null || paramDic.Count() == 0)
                return pDic;
            foreach (string key in paramDic.Keys)
            {
                if (paramDic[key] != null && !"sign".Equals(key))
                {
                    pDic.Add(key, paramDic[key]);
                }
            }
            return pDic;
        }


        /// <summary>
        /// 排序参数
        /// </summary>
        /// <param name="paramDic"></param>
        /// <returns></returns>
        public static String sortParams(Dictionary<string, string> paramDic)
        {
            StringBuilder sb = new StringBuilder();
            List<string> keys = paramDic.Keys.ToList();
            // string.Compare orders keys by the current culture rather than ordinally, which can
            // differ from a byte-wise sort.
            keys.Sort(string.Compare);
            for (int i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                string value = paramDic[key];
                // Only the last pair lacks a trailing "&": {b:"2", a:"1"} gives "a=1&b=2", and an
                // empty dictionary gives "". A null value is appended as nothing, as in "k=".
                if (i == keys.Count - 1)
                {
                    sb.Append(key + "=" + value);
                }
                else
                {
                    sb.Append(key + "=" + value + "&");
                }
            }
            return sb.ToString();
        }
    }
}
