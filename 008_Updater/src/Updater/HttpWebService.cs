/*
 * Sends single HTTP requests that exchange JSON with a server, using DataContractJsonSerializer in
 * both directions. GetHttpData signals failure by returning false, while PostHttpData signs its
 * request body and lets every exception reach the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.IO.Compression;

namespace Updater
{
    public class HttpWebService
    {
        /// <summary>
        /// Any failure, including a timeout or a body that does not fit T, returns false and leaves
        /// result as the caller passed it.
        /// </summary>
        public bool GetHttpData<T>(string httpUrl, ref T result, int timeOut = 15000)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.Method = "GET";

                string json;
                using (StreamReader reader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()))
                {
                    json = reader.ReadToEnd();
                }


                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
                // The text is re-encoded as UTF-16 bytes; the serializer detects that encoding
                // from the bytes, so the JSON parses unchanged.
                MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(json));

                result = (T)ser.ReadObject(stream);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void PostHttpData<T1, T2>(string httpUrl, T1 param, ref T2 result, int timeOut = 15000)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpUrl);
                request.Timeout = timeOut;
                request.ReadWriteTimeout = timeOut;
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";
                request.Headers.Add("Accept-Encoding", "gzip");     //选择gzip压缩方式
                // With a null param no body or signature header is sent.
                if (param != null)
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T1));
                    MemoryStream stream = new MemoryStream();

                    ser.WriteObject(stream, param);

                    // GetBuffer can return an array longer than the data, so exactly Length bytes
                    // are copied; the _SIGN_ value is computed over the same bytes written as the
                    // body below.
                    byte[] byteArray = new byte[stream.Length];

                    for (int i = 0; i < stream.Length; i++)
                    {
                        byteArray[i] = stream.GetBuffer()[i];
                    }

                    string signStr = EncryptHelper.Compute(byteArray);

                    request.Headers.Add("_SIGN_", signStr);

                    request.ContentLength = stream.Length;
                    using (Stream sendStream = request.GetRequestStream())
                    {
                        sendStream.Write(stream.GetBuffer(), 0, (int)stream.Length);
                    }
                    stream.Close();
                }

                string json = "";

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();


                // gzip was requested above, so the body is decompressed when Content-Encoding
                // names gzip and read as-is otherwise.
                if (response.ContentEncoding.ToLower().Contains("gzip"))//解压  
                {
                    using (GZipStream stream = new GZipStream(response.GetResponseStream(), CompressionMode.Decompress))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            json = reader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        json = reader.ReadToEnd();
                    }
                }

                DataContractJsonSerializer ser2 = new DataContractJsonSerializer(typeof(T2));
                MemoryStream stream2 = new MemoryStream(Encoding.Unicode.GetBytes(json));
                result = (T2)ser2.ReadObject(stream2);

                stream2.Close();

            }
            catch (Exception v)
            {
                //不能在此捕获，要抛给上层
                throw v;
            }
        }
    }
}
