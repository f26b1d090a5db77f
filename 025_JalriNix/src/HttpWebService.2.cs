/*
 * Sends HTTP requests and maps JSON response bodies to typed objects with
 * DataContractJsonSerializer. GetHttpData issues a GET, reads the whole body as a string and
 * deserializes it into the caller's ref variable; on any exception it logs and returns false.
 * PostHttpData serializes the optional parameter to JSON, signs those exact bytes in a header,
 * sends them, and deserializes a non-empty reply; its failures are wrapped with the URL and
 * rethrown, so callers must catch. Each call builds its own request, and the class holds no state.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;

namespace JalriNix {
    public class HttpWebService {


        /// <summary>
        /// 调用Get方式访问服务器
        /// </summary>
        /// <param name="httpUrl">请求url 路径加参数</param>
        /// <param name="result">响应服务时返回部分</param>
        /// <param name="timeOut">超时时间</param>
        public bool GetHttpData<T>(string httpUrl, ref T result, int timeOut = 15000) {
            try {
                HttpWebRequest requst = (HttpWebRequest)WebRequest.Create(httpUrl);
                // ReadWriteTimeout bounds reads of the response stream and Timeout bounds
                // GetResponse, both in milliseconds, so the 15000 default allows 15 seconds for
                // each.
                requst.ReadWriteTimeout = timeOut;
                requst.Timeout = timeOut;
                requst.Method = "GET";

                string json;
                using (HttpWebResponse response = (HttpWebResponse)requst.GetResponse())
                using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                    json = stream.ReadToEnd(); //返回字符串对象                           


                // The JSON text is turned back into UTF-16 bytes for the serializer, which accepts
                // UTF-8 or UTF-16 input; result is assigned only when ReadObject succeeds, so on
                // failure the caller's value stays as passed in.
                DataContractJsonSerializer resultData = new DataContractJsonSerializer(typeof(T));

                MemoryStream dataStream = new MemoryStream(Encoding.Unicode.GetBytes(json));

                result = (T)resultData.ReadObject(dataStream);


                return true;
            }
            catch (Exception ex) {
                App.OSSLog.Error(ex);
                return false;
            }
        }


        /// <summary>
        /// 调用Post方式访问服务器
        /// </summary>
        /// <param name="httpUrl">请求url 路径加参数</param>
        /// <param name="param">请求时的发送的序列化部分</param>
        /// <param name="result">响应服务时返回部分</param>
        /// <param name="timeOut">超时时间</param>
        public void PostHttpData<T1, T2>(string httpUrl, T1 param, ref T2 result, int timeOut = 60000) {
            try {
                HttpWebRequest requst = (HttpWebRequest)WebRequest.Create(httpUrl);
                // Only Timeout is set here, so stream writes and reads keep the request's default
                // ReadWriteTimeout.
                requst.Timeout = timeOut;
                requst.Method = "POST";
                requst.ContentType = "application/json;charset=UTF-8";

                // With a null param no body, signature header or ContentLength is sent, and the
                // request still goes out as a bodiless POST.
                if (param != null) {
                    DataContractJsonSerializer paramData = new DataContractJsonSerializer(typeof(T1));
                    MemoryStream ms = new MemoryStream();
                    paramData.WriteObject(ms, param);
                    // The signature is computed over the same serialized bytes that are written
                    // below, and the header must be added before GetRequestStream, after which
                    // HttpWebRequest rejects header changes.
                    string sign = SyreTia.Utility.ComputeStoreHash.Compute(ms.ToArray());
                    requst.Headers.Add("_SIGN_", sign);
                    requst.ContentLength = ms.Length;

                    Stream dataStream = requst.GetRequestStream();
                    // GetBuffer can be longer than the data written, so only ms.Length bytes are
                    // sent, matching ContentLength.
                    dataStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
                    dataStream.Close();
                    ms.Close();

                }

                string json;
                using (HttpWebResponse response = (HttpWebResponse)requst.GetResponse())
                using (StreamReader stream = new StreamReader(response.GetResponseStream()))
                    json = stream.ReadToEnd(); //返回字符串对象
                // An empty body leaves result unchanged rather than failing.
                if (!String.IsNullOrEmpty(json)) {
                    DataContractJsonSerializer resultData = new DataContractJsonSerializer(typeof(T2));

                    MemoryStream dataStream = new MemoryStream(Encoding.Unicode.GetBytes(json));

                    result = (T2)resultData.ReadObject(dataStream);
                    dataStream.Close();
                }
            }
            catch (Exception ex) {
                throw new Exception("调用" + httpUrl + "失败", ex);
            }
        }
    }
}
