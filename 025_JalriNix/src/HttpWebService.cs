/*
 * Sends one JSON POST and maps the reply. PostHttpData serializes arg with JavaScriptSerializer,
 * writes it as UTF-8 under the given timeout, reads the whole reply and deserializes it as O. It
 * returns the reply's resultCode; for six listed codes it returns before writing result, otherwise
 * it assigns result. Exceptions are logged and the code reached so far is returned, -1 if none was
 * parsed.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace JalriNix
{
    public class HttpWebService
    {
        public int timeout = 1000;
        public int PostHttpData<I, O>(string url, I arg, ref O result, int timeout)
        {
            int code = -1;
            System.Web.Script.Serialization.JavaScriptSerializer js;
            try
            {
                js = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Replaced at once by the next line, so the effective limit is Int32.MaxValue
                // characters.
                js.MaxJsonLength = 25 * 1024 * 1024;
                js.MaxJsonLength = Int32.MaxValue;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = timeout;
                request.ContentType = "application/json; charset=utf-8";

                // ContentLength counts UTF-8 bytes, not characters; one CJK character, for
                // example, adds 3.
                byte[] postData = Encoding.UTF8.GetBytes(js.Serialize(arg));
                request.ContentLength = postData.Length;
                request.Method = "POST";
                Stream newStream = request.GetRequestStream();
                newStream.Write(postData, 0, postData.Length);
                newStream.Close();
                //获取应答信息  
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("utf-8")))
                {
                    string ret = sr.ReadToEnd();
                    var sd = js.Deserialize(ret, typeof(O));
                    // The code is read through a Result<object> view of the deserialized reply.
                    Result<object> tmp = (Result<object>)sd;
                    code = Convert.ToInt32(tmp.resultCode);
                    // For these codes the method returns before assigning result, so callers that
                    // passed null still hold null.
                    if(
                        code == 20002  //数据库超时
                        || code == 20001  //重复登录
                        || code == 30002 //Redis读取超时
                        || code == 30003 //远程服务调用失败
                        || code == 30005 //记录不存在
                        || code == 40002 //支付超时
                      )
                    {
                        return code;
                    }
                    result = (O)sd;
                }
                response.Close();
                request.Abort();
                return code;
            }
            catch (Exception e)
            {
                App.OSSLog.Info(e.ToString());
                // code is still -1 unless the failure came after resultCode was parsed.
                return code;
            }
            finally
            {
                js = null;
            }
        }
    }
}
