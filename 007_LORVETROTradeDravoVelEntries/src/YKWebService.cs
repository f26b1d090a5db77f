/*
 * Calls one remote web method over plain HTTP POST and turns its XML answer into a
 * WebServiceToRemoteRsp, reporting success or the stage that failed as an integer code.
 * GetUserInfo serializes the parameter with ToXml, posts it, unwraps and deserializes the reply,
 * then checks errCode. The three failure stages map in order to -1, -2 and -3, and each one is
 * logged. The class is reached through the lazily created Instance, and its TimeOut applies to
 * every call.
 */
using LORVETRO.Trade.DravoVel.Entries;
using SyreTia.Log;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace LORVETRO.Trade.DravoVelWebServiceImp
{
    /// <summary>
    /// 徕康远程Web服务(WebServiceToRemote.asmx)调用
    /// </summary>
    /// <remarks>
    /// The request goes out as the ASMX HTTP POST form of the web method WebServiceToRemote: one form
    /// field "businessdata" holding the &lt;businessdata&gt; XML of the parameter. The answer is the
    /// &lt;businessdata&gt; XML, bare or wrapped in the ASMX &lt;string&gt; element.
    /// </remarks>
    public class YKWebService
    {
        /// <summary>
        /// Appended to the service URL as the last path segment, and named in every log line.
        /// </summary>
        private const string METHOD_NAME = "WebServiceToRemote";

        private static YKWebService instance;

        private static object SyncRoot = new object();

        public static YKWebService Instance
        {
            get
            {
                // The lock covers both the null test and the creation, so concurrent first callers
                // all get the same object.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        instance = new YKWebService();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 超时时间(毫秒)
        /// </summary>
        public int TimeOut { get; set; } = 15000;

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns>0 成功; -1 地址为空或通讯失败; -2 返回无法解析; -3 服务返回错误码</returns>
        public int GetUserInfo(string url, WebServiceToRemoteParam param, ref WebServiceToRemoteRsp rsp)
        {
            // Checked before any network work; an empty URL shares the -1 code with communication
            // failures.
            if (string.IsNullOrEmpty(url))
            {
                return -1;
            }

            string answer;
            try
            {
                // The XML is URL-encoded as UTF-8 because the body is a form, and ContentLength is
                // set from the byte count of the encoded body, not its character count.
                string body = "businessdata=" + HttpUtility.UrlEncode(ToXml(param), Encoding.UTF8);
                byte[] data = Encoding.UTF8.GetBytes(body);
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url.TrimEnd('/') + "/" + METHOD_NAME);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = data.Length;
                // The timeout is in milliseconds and covers getting the request stream and the
                // response; when it runs out, the exception is caught below and the call returns
                // -1.
                req.Timeout = TimeOut;
                using (Stream s = req.GetRequestStream())
                {
                    s.Write(data, 0, data.Length);
                }

                using (HttpWebResponse httpRsp = (HttpWebResponse)req.GetResponse())
                using (StreamReader reader = new StreamReader(httpRsp.GetResponseStream(), Encoding.UTF8))
                {
                    answer = reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Any failure while sending or reading, including an HTTP error status that
                // GetResponse raises as a WebException, returns -1 and leaves rsp as the caller
                // passed it.
                PelveNo.Instance.WriteLog("YKWebService " + METHOD_NAME + " 请求失败", ex);
                return -1;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(answer);
                // An ASMX reply carries the XML as escaped text inside a string element, so its
                // InnerText is parsed a second time; a bare businessdata root skips this step.
                if (doc.DocumentElement.LocalName == "string")
                {
                    doc.LoadXml(doc.DocumentElement.InnerText);
                }

                // The root name businessdata is given explicitly, so the serializer matches that
                // element rather than the class name.
                XmlSerializer serializer = new XmlSerializer(typeof(WebServiceToRemoteRsp), new XmlRootAttribute("businessdata"));
                using (XmlNodeReader reader = new XmlNodeReader(doc.DocumentElement))
                {
                    rsp = (WebServiceToRemoteRsp)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                // The raw answer is logged so a malformed reply can be inspected; rsp is not
                // assigned when parsing fails.
                PelveNo.Instance.WriteLog("YKWebService " + METHOD_NAME + " 返回无法解析:" + answer, ex);
                return -2;
            }

            // Only a non-empty code other than "0" counts as an error, so a missing errCode means
            // success; on -3, rsp is already filled and the caller can read errMsg.
            if (!string.IsNullOrEmpty(rsp.errCode) && rsp.errCode != "0")
            {
                PelveNo.Instance.WriteLog(string.Format("YKWebService {0} errCode={1} errMsg={2}", METHOD_NAME, rsp.errCode, rsp.errMsg));
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Produces the form value. The root is named businessdata, the empty namespace mapping
        /// drops the xsi and xsd declarations, and the XML declaration is omitted, so the text
        /// starts directly with the businessdata element.
        /// </summary>
        private static string ToXml(WebServiceToRemoteParam param)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(WebServiceToRemoteParam), new XmlRootAttribute("businessdata"));
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            XmlWriterSettings settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8 };
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                serializer.Serialize(writer, param, ns);
            }

            return sb.ToString();
        }
    }
}
