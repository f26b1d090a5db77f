/*
 * Fills a token request with appid, flag, a tick timestamp and an MD5 sign. To build the sign,
 * BuildDic makes a dictionary that also holds the secret, MontageStringFromDic joins its non-empty
 * pairs as key=value in key order with & between them, and that string is hashed. The secret is
 * part of the hashed string but is never set on the request itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LORVETRO.Trade.Imp;
using LORVETRO.Trade.Interface;
using SyreTia.Reflex;
using SyreTia.Utility;
using System.Security.Cryptography;

namespace LORVETRO.Trade.ComplianceImp
{
    public class ComplianceGetTokenImp : TradeImpBase
    {
        //先把参数拆分成键值对集合，然后把键值对键排序（A-Z），在把键值对集合重新连接成字符串，最后再进行MD5加密生成秘钥。
        // MontageStringFromDic ： 根据输入集合，生成连接好的。
        // BuildDic 方法，构建集合，并返回。
        //GenerateMD5Value 加密字符串
        private string MontageStringFromDic(Dictionary<string,string> dic,string splitStr)
        {
            StringBuilder sb = new StringBuilder();
            //没值的键过滤
            foreach (KeyValuePair<string, string> para in dic.Where(para => !string.IsNullOrEmpty(para.Value)).OrderBy(para => para.Key))
            {
                sb.Append(para.Key);
                sb.Append("=");
                sb.Append(para.Value);
                sb.Append(splitStr);
            }
            string ret = sb.ToString();
            // BuildDic always supplies a non-empty appid, flag and timestamp, so at least one
            // trailing separator exists; this strips only the last one, turning
            // appid=A&flag=F&secret=S&timestamp=T& into appid=A&flag=F&secret=S&timestamp=T.
            return ret.Remove(ret.LastIndexOf(splitStr), splitStr.Length);
        }

        private Dictionary<string,string> BuildDic(long dateTimeValue)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("appid", ComplianceTradeConstData.appidValue);
            dic.Add("flag", ComplianceTradeConstData.flagValue);
            dic.Add("timestamp", dateTimeValue.ToString());
            dic.Add("secret", ComplianceTradeConstData.secretValue);
            return dic;
        }

        private string GenerateMD5Value(string strSource)
        {
            return MD5Deal.GetStringSourceMD5(strSource);
        }

        public override void InitReq(IRequestEntry req)
        {
            base.InitReq(req);
            // The same Ticks value goes into both the hashed string and the timestamp field, so it
            // is read once; two separate reads could make the sign cover a different timestamp
            // from the one sent.
            long dateTimeValue = DateTime.Now.Ticks;
            string parMontageString = MontageStringFromDic(BuildDic(dateTimeValue), "&");
            string MD5StringValue =GenerateMD5Value(parMontageString);
            try
            {
                InstanceAnalyze.Instance.SetInstance(req, "appid", ComplianceTradeConstData.appidValue);
                InstanceAnalyze.Instance.SetInstance(req, "flag", ComplianceTradeConstData.flagValue);
                InstanceAnalyze.Instance.SetInstance(req, "timestamp", dateTimeValue.ToString());
                InstanceAnalyze.Instance.SetInstance(req, "sign", MD5StringValue);
            }
            catch
            {
            }
        }
    }
}
