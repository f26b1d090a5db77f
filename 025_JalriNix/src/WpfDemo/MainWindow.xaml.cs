/*
 * Logs in against an HTTP service. The click handler fills a LoginParam, and BrameDexWrapper turns
 * it into a JSON body whose only members are a signature and a keyId. The signature is the Base64
 * MD5 of a fixed key followed by CreateLinkString's sorted key=value text. The reply is checked
 * for result success; its data field is then Base64-decoded and GZip-decompressed into a second
 * JSON document, and that document's own result is read. The whole request runs synchronously on
 * the UI thread.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Net;
using System.IO;
using System.Security.Cryptography;

namespace WpfDemo
{
    public class MainWindow : Window
    {
        public MainWindow()
        {
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            LoginParam l = new LoginParam();
            l.LoginAcct = "demo001";
            l.LoginPwd = "YOUR_PASSWORD";
            l.UserTypeID = "2";
            l.SC = "DemoClient";
            l.VDeviceNumber = "YOUR_DEVICE_NUMBER";
            l.Method = "orgUserLogin";
            l.Service = "userService";
            string wd = BrameDexWrapper(l);
            #region 请求网址 类TaiJi中 实现
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://telemed.example/api/app.do");
            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            // ReadWriteTimeout is 3000 ms and covers stream reads and writes; connecting and
            // waiting for the response fall under Timeout, which stays at its default.
            request.ReadWriteTimeout = 3000;
            byte[] data = Encoding.UTF8.GetBytes(wd);
            using (Stream stream2 = request.GetRequestStream())
            {
                stream2.Write(data, 0, data.Length);
                stream2.Close();
            }
            #endregion
            #region 处理返回值
            // GetResponse throws WebException on error status codes or timeouts, and nothing in
            // this handler catches it.
            using (Stream myResponseStream = request.GetResponse().GetResponseStream())
            {
                StreamReader myStreamReader = new StreamReader(myResponseStream);
                string retString = myStreamReader.ReadToEnd();

               
                #region 序列化json
                // The anonymous instance only serves as a type template: DeserializeAnonymousType
                // reads just the result key and ignores the rest.
                var l2 = new { result = "" };
                l2 = JsonConvert.DeserializeAnonymousType(retString, l2);
                if (l2.result == "success")
                {
                    var l1 = new { data = "" };
                    l1 = JsonConvert.DeserializeAnonymousType(retString, l1);
                    // data must be Base64 of GZip bytes that hold UTF-8 JSON; a malformed string
                    // makes Convert.FromBase64String throw FormatException.
                    string dataString = System.Text.Encoding.UTF8.GetString(
                        JalriNix.BrameDex.GZipHelper.Decompress(Convert.FromBase64String(l1.data)));// 对data进行解压缩

                    #region 获取登录者信息
                    // The inner data object binds through LoginParam's JsonProperty names, and
                    // keys it lacks are ignored.
                    var l3 = new { result = "", info = "", data = new LoginParam() };
                    l3 = JsonConvert.DeserializeAnonymousType(dataString, l3);
                    if (l3.result == "success")
                    {
                    }
                    #endregion
                }
                #endregion
                myStreamReader.Close();
                myResponseStream.Close();
            }
            #endregion
        }

        /// <summary>
        /// Round-tripping through JSON turns any object into a dictionary keyed by its wire names,
        /// so the signing order follows those names, and JSON strings come back as string values.
        /// </summary>
        private string BrameDexWrapper(object lp)
        {
            string str = JsonConvert.SerializeObject(lp);
            Dictionary<string, object> dic4 =
                JsonConvert.DeserializeObject<Dictionary<string, object>>(str);
            string str1 = CreateLinkString(dic4);
            // The fixed key string is prefixed before hashing. MD5 yields 16 bytes, which Base64
            // writes as 24 characters ending in ==.
            string encoded = Convert.ToBase64String(
                EncryptWithMD5(System.Text.Encoding.UTF8.GetBytes("YOUR_SECRET_KEY" + str1)));
            Dictionary<string, object> dic1 = new Dictionary<string, object>();
            dic1.Add("secret", encoded.Trim());
            dic1.Add("keyId", "test");
            string wd = JsonConvert.SerializeObject(dic1);
            return wd;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 引用3.1 构造待签名串
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        private String CreateLinkString(Dictionary<string, object> map)
        {
            List<KeyValuePair<string, object>> infos = map.ToList().Cast<KeyValuePair<string, object>>().ToList();
            // Ordinal comparison sorts by character code, so every upper-case key comes before any
            // lower-case one, e.g. V_DEVICE_NUMBER before method.
            infos.Sort(delegate(KeyValuePair<string, object> k1, KeyValuePair<string, object> k2)
                { return string.Compare(k1.Key, k2.Key, StringComparison.Ordinal);});
            string text = "";
            for (int i = 0; i < infos.Count; i++)
            {
                KeyValuePair<string, object> item = infos[i];
                string value = "";
                // Each value must be non-null, since GetType is called on it.
                if (item.Value.GetType() == typeof(string))
                {
                    value = item.Value.ToString();
                }
                else if (item.Value.GetType() == typeof(List))
                {
                    string str1 = JsonConvert.SerializeObject(item.Value);
                    List<object> dic4 =
                        JsonConvert.DeserializeObject<List<object>>(str1);
                    value = dic4.ToString();
                }
                else if (item.Value.GetType() == typeof(Dictionary<string, object>))
                {
                    string str1 = JsonConvert.SerializeObject(item.Value);
                    Dictionary<string, object> dic4 =
                        JsonConvert.DeserializeObject<Dictionary<string, object>>(str1);
                    value = dic4.ToString();
                }
                else
                {
                    value = item.Value.ToString();
                }
                // Pairs are joined as key=value with & between them and none after the last: keys
                // b=2 and a=1 give a=1&b=2. Values appear as their ToString text, with no URL
                // encoding.
                if (i == infos.Count - 1)
                    text = text + item.Key + "=" + item.Value;
                else
                    text = text + item.Key + "=" + item.Value + "&";
            }
            return text;
        }
        /// <summary>
        /// MD5密钥
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private byte[] EncryptWithMD5(byte[] source)
        {
            // ComputeHash returns the 16-byte MD5 digest of the whole buffer.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            return md5.ComputeHash(source);
        }
    }
}
