/*
 * Fetches a member's remote profile (name, sex, birthday, height, weight) from a web service and
 * keeps it in one shared object, together with the card number and unit code used to request it.
 * GetUserInfo builds each request from CardNo, IcpCode, FunctionCode and a millisecond timestamp.
 * It signs the request with GetKey, which hashes those values plus SecretKey through StrToMd5, and
 * sends it to the address built by GetUrlForGetUserInfoService. CardNo, IcpCode and
 * WebServiceBaseUrl must be set before the call; isNeedGetUserInfo reports whether the first two
 * are. Both clear methods are empty, so the inputs and the fetched profile stay until they are
 * overwritten.
 */
using SyreTia.DataDefine;
using SyreTia.Log;
using SyreTia.Utility;
using DradaRio.CacheManager;
using DradaRio.Store;
using DradaRio.SysPara;
using DradaRio.User;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.DravoVel.Entries;
using LORVETRO.Trade.DravoVelWebServiceImp;
using System;
using System.Text;
using System.Threading;
using System.Web.Security;

namespace DradaRio.Business
{
    public class DravoVelRemoteBusinessDmn : IFTClear
    {
        /// <summary>
        /// 密钥
        /// </summary>
        private string secretKey = "YOUR_SECRET_KEY";

        /// <summary>
        /// 请求网点用户数据
        /// </summary>
        private string functionCode = "2111";

        /// <summary>
        /// 卡号
        /// </summary>
        private string cardNo;

        /// <summary>
        /// 单位id
        /// </summary>
        private string icpCode;

        /// <summary>
        /// 姓名
        /// </summary>
        private string name;

        /// <summary>
        /// 性别
        /// </summary>
        private string sex;
        /// <summary>
        /// 生日
        /// </summary>
        private string birthDay;

        /// <summary>
        /// 身高
        /// </summary>
        private double height;

        /// <summary>
        /// 身高单位
        /// </summary>
        private string heightUnit;

        /// <summary>
        /// 体重
        /// </summary>
        private double weight;

        /// <summary>
        /// 体重单位
        /// </summary>
        private string weightUnit;

        private static DravoVelRemoteBusinessDmn instance;

        private static object SyncRoot = new object();
        /// <summary>
        /// 时间戳开始的时间
        /// </summary>
        private static DateTime timeStampStartTime = new DateTime(1970, 01, 01, 00, 00, 00, DateTimeKind.Utc);
        public static DravoVelRemoteBusinessDmn Instance
        {
            get
            {

                // Built once under the lock and handed to GlobalCacheDataMng.AddData on that first
                // read. GetKey and the URL builder are reached through this shared instance.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {

                        Interlocked.CompareExchange(ref instance, new DravoVelRemoteBusinessDmn(), null);
                        GlobalCacheDataMng.Instance.AddData(instance);
                    }
                }

                return instance;
            }
        }
        /// <summary>
        /// Set to false at the start of every GetUserInfo call, so it reflects only the latest
        /// call.
        /// </summary>
        public bool IsGetUserInfoSuccess { get; set; }
        public string WebServiceBaseUrl { get; set; }
        public string SecretKey { get => secretKey; set => secretKey = value; }
        public string FunctionCode { get => functionCode; set => functionCode = value; }
        public string CardNo { get => cardNo; set => cardNo = value; }
        public string IcpCode { get => icpCode; set => icpCode = value; }
        public string Name { get => name; set => name = value; }
        public string Sex { get => sex; set => sex = value; }
        public string BirthDay { get => birthDay; set => birthDay = value; }
        public double Height { get => height; set => height = value; }
        public string HeightUnit { get => heightUnit; set => heightUnit = value; }
        public double Weight { get => weight; set => weight = value; }
        public string WeightUnit { get => weightUnit; set => weightUnit = value; }

        public string GetKey(string time)
        {
            // Returns null when the card number, unit code or time is empty. Otherwise the four
            // values are joined with "&" and hashed. For example, card "A1", unit "B" and time
            // "1000" hash "A1&B&1000&" followed by SecretKey. The raw card number is hashed, while
            // the request itself carries the hex form.
            if (string.IsNullOrEmpty(cardNo) || string.IsNullOrEmpty(IcpCode) || string.IsNullOrEmpty(time))
            {
                return null;
            }

            return StrToMd5(cardNo + "&" + IcpCode + "&" + time + "&" + SecretKey);
        }

        /// <param name="str"></param>
        /// <returns></returns>
        public static string StringToHexString(String str)
        {
            // Each UTF-8 byte becomes lowercase base-16 text with no padding: "A" (0x41) gives
            // "41", while bytes below 0x10 give a single digit. A null string makes GetBytes
            // throw.
            byte[] btyes = Encoding.UTF8.GetBytes(str);
            string hexString = string.Empty;
            for (int i = 0; i < btyes.Length; i++)
                hexString += Convert.ToString(btyes[i], 16);

            return hexString;
        }

        /// <summary>
        /// 转化时间戳
        /// </summary>
        /// <remarks>
        /// DateTime类型转化为时间戳,long类型，准确到毫秒
        /// </remarks>
        public static long DateTimeToLongTimeStamp(DateTime dateTime)
        {

            // Milliseconds since the Unix epoch, with the fraction dropped by the cast; a time two
            // seconds after the epoch gives 2000. ToUniversalTime treats a value of Unspecified
            // kind as local time.
            return (long)(dateTime.ToUniversalTime() - timeStampStartTime).TotalMilliseconds;
        }
        /// <summary>
        /// MD5 是128位的信息摘要
        /// 这里的calcType="md5" 指定加密的格式 32为加密 
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string StrToMd5(string source)
        {
            // The framework returns the MD5 digest as uppercase hex; lowering it gives the 32
            // lowercase hex characters sent as the key.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(source, "md5").ToLower();
        }

        /// <summary>
        /// 判断是否需要请求用户信息
        /// </summary>
        /// <returns></returns>
        public bool isNeedGetUserInfo()
        {
            // True only when both the card number and the unit code are non-empty; unlike GetKey,
            // no time is checked here.
            if (string.IsNullOrEmpty(cardNo) || string.IsNullOrEmpty(icpCode))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 获取远程用户信息
        /// </summary>
        /// <returns></returns>
        public bool GetUserInfo()
        {
            IsGetUserInfoSuccess = false;
            // Makes up to three attempts, each waiting one second before it sends, so even a
            // first-try success takes at least a second. A non-zero return or an exception moves
            // on to the next attempt.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    System.Threading.Thread.Sleep(1000);
                    WebServiceToRemoteRsp rsp = new WebServiceToRemoteRsp();
                    DateTime now = default(DateTime);
                    // GetRemoteTime fills now when it returns true; when it returns false the
                    // local clock is used, so the timestamp and key then follow this machine's
                    // time.
                    if (!StoreInfoDmn.Instance.GetRemoteTime(ref now, 3))
                    {
                        now = DateTime.Now;
                    }
                    Console.WriteLine(string.Format("远程时间:{0}",now));
                    WebServiceToRemoteParam param = new WebServiceToRemoteParam();
                    // A null CardNo throws inside StringToHexString; the catch below logs it and
                    // the loop tries again.
                    param.cardNo = StringToHexString(CardNo);

                    param.icpcode = icpCode;

                    param.functioncode = FunctionCode;
                    param.time = DateTimeToLongTimeStamp(now);

                    // Goes through the shared instance's card number and unit code and passes the
                    // timestamp as decimal text, so a time of 2000 is hashed as "2000".
                    param.key =  Instance.GetKey(param.time.ToString());
                    string url = GetUrlForGetUserInfoService();
                    var ret = YKWebService.Instance.GetUserInfo(url,param,ref rsp);
                    // A return of zero means success. The profile is copied, height and weight are
                    // parsed with 0 as the fallback, the two unit fields are left as they were,
                    // and the loop stops.
                    if (ret == 0)
                    {
                        this.Name = rsp.name;
                        this.BirthDay = rsp.birthday;
                        this.Height = NumberConvertHelper.StringToDouble(rsp.height, 0);
                        this.Sex = rsp.sex;
                        this.Weight = NumberConvertHelper.StringToDouble(rsp.weight, 0);
                        IsGetUserInfoSuccess = true;
                        PelveNo.Instance.WriteLog("获取徕康用户信息成功 ");
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and the next attempt starts; after the third failure the
                    // method returns false.
                    PelveNo.Instance.WriteLog("获取徕康用户信息失败", ex);
                }

                
            }

            return IsGetUserInfoSuccess;
        }

        /// <summary>
        /// 获取获取用户信息的url
        /// </summary>
        /// <returns></returns>
        public string GetUrlForGetUserInfoService()
        {
            // Null when no base URL is set. Otherwise exactly one slash joins base and path: bases
            // "svc" and "svc/" both give "svc/Webservice/WebServiceToRemote.asmx".
            if (string.IsNullOrEmpty(DravoVelRemoteBusinessDmn.Instance.WebServiceBaseUrl))
            {
                return null;
            }

            if (DravoVelRemoteBusinessDmn.Instance.WebServiceBaseUrl.EndsWith("/"))
            {
                return DravoVelRemoteBusinessDmn.Instance.WebServiceBaseUrl + @"Webservice/WebServiceToRemote.asmx";
            }
            else
            {
                return DravoVelRemoteBusinessDmn.Instance.WebServiceBaseUrl + @"/Webservice/WebServiceToRemote.asmx";
            }
        }
        /// <summary>
        /// Empty, like AnyRedrectModeClear, so card data, keys and the fetched profile survive both
        /// clear paths.
        /// </summary>
        public void Clear()
        {
        }

        public void AnyRedrectModeClear()
        {
        }
    }
}
