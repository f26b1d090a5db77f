/*
 * Sends JSON requests over HttpWebRequest: a GET whose reply is read with
 * DataContractJsonSerializer, and a POST that serializes its parameter with
 * DataContractJsonSerializer and reads the reply with Json.NET. The static constructor changes
 * process-wide ServicePointManager settings, so its certificate rule applies to every
 * HttpWebRequest in the AppDomain, not just this class. Both methods decode gzip or deflate bodies
 * by Content-Encoding and can log the traffic through PelveNo. Any failure is rethrown as a new
 * Exception naming the URL, and the response is closed in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using SyreTia.Log;
using SyreTia.Reflex;
using Newtonsoft.Json;
namespace LORVETRO.Trade.HttpWebServiceImp
{
    /// <summary>
    /// HttpWebService操作
    /// </summary>
    public class HttpWebService
    {
        /// <summary>
        /// Copied into the Accept header only by PostHttpData; GetHttpData does not send it.
        /// </summary>
        public string Accept { get; set; }

        #region 构造函数

        /// <summary>
        /// Runs once, before the first instance is created or a static member is used, so the
        /// settings are in place before any request.
        /// </summary>
        static HttpWebService()
        {
            ServicePointManager.CheckCertificateRevocationList = false;
            // Replaces any callback set elsewhere in the process; the last assignment wins for all
            // HTTPS calls.
            ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidate;
        }

        #endregion 构造函数

        #region 实例化相关属性信息

        public void SetParas(IDictionary<string, object> paraDic = null)
        {
            // A null dictionary is a no-op, so calling with no argument changes nothing.
            if (paraDic == null)
            {
                return;
            }

            InstanceAnalyze.Instance.SetInstanceByDic(paraDic, this);
        }

        #endregion

        #region 发送Http请求获取数据

        /// <summary>
        /// 发送Http请求获取数据
        /// </summary>
        public bool GetHttpData<T>(string httpUrl, ref T result, bool isWriteLog, bool isCompress, int timeOut = 15000)
        {
            HttpWebResponse httpRsb = null;
            try
            {
                if (isWriteLog)
                {
                    PelveNo.Instance.WriteLog("GetHttpData requrl: " + httpUrl, PelveNoTypeEnum.HEART);
                }

                HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(httpUrl);
                // Timeout limits the wait for GetResponse, while ReadWriteTimeout limits the
                // ReadToEnd below; both are in milliseconds, so the default 15000 gives 15 seconds
                // for each.
                httpReq.ReadWriteTimeout = timeOut;
                httpReq.Timeout = timeOut;
                httpReq.Method = "GET";

                if (isCompress)
                {
                    httpReq.Headers.Add("Accept-Encoding", "gzip");
                }

                httpRsb = (HttpWebResponse)httpReq.GetResponse();
                Stream responseStream = null;
                // The header is lowercased before matching, and gzip is tested first, so a value
                // naming both codings is read as gzip.
                if (httpRsb.ContentEncoding.ToLower().Contains("gzip"))
                {
                    responseStream = new GZipStream(httpRsb.GetResponseStream(), CompressionMode.Decompress);
                }
                else if (httpRsb.ContentEncoding.ToLower().Contains("deflate"))
                {
                    responseStream = new DeflateStream(httpRsb.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    responseStream = httpRsb.GetResponseStream();
                }

                StreamReader respStreamReader = new StreamReader(responseStream);
                string rsbData = respStreamReader.ReadToEnd();

                if (isWriteLog)
                {
                    PelveNo.Instance.WriteLog("GetHttpData rsbData: " + rsbData, PelveNoTypeEnum.HEART);
                }

                DataContractJsonSerializer deseriralier = new DataContractJsonSerializer(typeof(T));
                // The string is turned back into UTF-16 bytes, which the JSON reader accepts.
                MemoryStream deseriralierMs = new MemoryStream(Encoding.Unicode.GetBytes(rsbData));
                // Malformed JSON or a type mismatch throws here and is wrapped by the catch, so
                // the method either returns true or throws.
                result = (T)deseriralier.ReadObject(deseriralierMs);

                responseStream.Close();
                respStreamReader.Close();

                return true;
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException. Failures from logging or
                // decoding are wrapped the same way.
                throw new Exception("调用" + httpUrl + "失败,内部异常：" + ex.Message, ex);
            }
            finally
            {
                // Closing here frees the connection even when reading or deserializing failed.
                if (httpRsb != null)
                {
                    httpRsb.Close();
                }
            }
        }

        private static bool RemoteCertificateValidate(Object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            // A certificate is accepted only with no policy errors, so a name mismatch or an
            // untrusted chain makes the request fail.
            return error == SslPolicyErrors.None;
        }

        #endregion 发送Http请求获取数据

        #region 发送Http请求并且发送数据

        /// <summary>
        /// 发送Http请求并且发送数据
        /// </summary>
        public void PostHttpData<T2>(string httpUrl, object param, ref T2 result, bool isWriteLog, bool isCompress, int timeOut = 60000)
        {
            HttpWebResponse httpRsb = null;
            try
            {
                HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(httpUrl);
                // Only Timeout is set here, so ReadWriteTimeout keeps its default rather than
                // following timeOut.
                httpReq.Timeout = timeOut;
                httpReq.Method = "POST";
                httpReq.ContentType = "application/json;charset=UTF-8";
                httpReq.Accept = this.Accept;
                if (isCompress)
                {
                    httpReq.Headers.Add("Accept-Encoding", "gzip");
                }

                // With a null param no body is written and ContentLength stays unset.
                if (param != null)
                {
                    DataContractJsonSerializer seriralier = new DataContractJsonSerializer(param.GetType());
                    MemoryStream seriralierMs = new MemoryStream();
                    seriralier.WriteObject(seriralierMs, param);
                    // This string is built only for the log; the raw stream bytes are what get
                    // sent.
                    string reqData = Encoding.UTF8.GetString(seriralierMs.ToArray());
                    if (isWriteLog)
                    {
                        PelveNo.Instance.WriteLog("PostHttpData reqData: " + reqData, PelveNoTypeEnum.HEART);
                    }
                    // ContentLength must equal the bytes written. GetBuffer can be longer than the
                    // data, so Length bounds the write.
                    httpReq.ContentLength = seriralierMs.Length;
                    using (Stream httpRequestStream = httpReq.GetRequestStream())
                    {
                        httpRequestStream.Write(seriralierMs.GetBuffer(), 0, (int)seriralierMs.Length);
                        httpRequestStream.Close();
                        seriralierMs.Close();
                    }
                }

                httpRsb = (HttpWebResponse)httpReq.GetResponse();
                Stream responseStream = null;
                if (httpRsb.ContentEncoding.ToLower().Contains("gzip"))
                {
                    responseStream = new GZipStream(httpRsb.GetResponseStream(), CompressionMode.Decompress);
                }
                else if (httpRsb.ContentEncoding.ToLower().Contains("deflate"))
                {
                    responseStream = new DeflateStream(httpRsb.GetResponseStream(), CompressionMode.Decompress);
                }
                else
                {
                    responseStream = httpRsb.GetResponseStream();
                }

                StreamReader respStreamReader = new StreamReader(responseStream);
                string rsbData = respStreamReader.ReadToEnd();

                if (isWriteLog)
                {
                    PelveNo.Instance.WriteLog("PostHttpData rsbData: " + rsbData, PelveNoTypeEnum.HEART);
                }

                // An empty reply leaves result with whatever value the caller passed in.
                if (!String.IsNullOrEmpty(rsbData))
                {
                    // Json.NET maps members by its own rules, which can differ from the
                    // DataContract rules used for GET.
                    result = JsonConvert.DeserializeObject<T2>(rsbData);
                }

                responseStream.Close();
                respStreamReader.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("调用" + httpUrl + "失败,内部异常：" + ex.Message, ex);
            }
            finally
            {
                if (httpRsb != null)
                {
                    httpRsb.Close();
                }
            }
        }

        #endregion 发送Http请求并且发送数据
    }
}
