/*
 * Holds the login request and reply shapes for the JSON service. BrameDexWebService.Login
 * serializes LoginParam through PostHttpData, and each JsonProperty attribute fixes the upper- or
 * lower-case key written for its property. The decoded reply fills LoginResponse: its result
 * string decides success, and data carries the account's user, department and organisation fields.
 */
using Newtonsoft.Json;

namespace JalriNix.BrameDex.Common
{
    public class LoginParam
    {
        [JsonProperty("LOGIN_ACCT")]
        public string LoginAcct { get; set; }

        [JsonProperty("LOGIN_PWD")]
        public string LoginPwd { get; set; }

        [JsonProperty("USER_TYPE_ID")]
        public string UserTypeID { get; set; }

        [JsonProperty("SC")]
        public string SC { get; set; }

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; }


        /// <summary>
        /// Login sends this object as given, so Method and Service must already be set by the
        /// caller; they are signed together with the other keys.
        /// </summary>
        [JsonProperty("method")]
        public string Method { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }
    }
    public class LoginResponseData
    {
        /// <summary>
        /// 登陆账户
        /// </summary>
        [JsonProperty("LOGIN_ACCT")]
        public string LoginAcct { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        [JsonProperty("DEP_ID")]
        public string DepId { get; set; }

        /// <summary>
        /// 机构id
        /// </summary>
        [JsonProperty("ORG_ID")]
        public int OrgId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [JsonProperty("ORG_NAME")]
        public string OrgName { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        [JsonProperty("DEP_CODE")]
        public string DepCode { get; set; }

        /// <summary>
        /// 用户表主键
        /// </summary>
        [JsonProperty("USER_ID")]
        public long UserId { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [JsonProperty("DEP_NAME")]
        public string DepName { get; set; }

        /// <summary>
        /// 用户姓名
        /// </summary>
        [JsonProperty("USER_NAME")]
        public string UserName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [JsonProperty("MOBILE")]
        public string Mobile { get; set; }
    }
    /// <summary>
    /// The numeric OrgId and UserId above need numeric JSON, so a non-numeric reply value makes
    /// deserialization throw, which Login reports as -1.
    /// </summary>
    public class LoginResponse
    {
        /// <summary>
        /// Login compares this to "success"; any other value, including null, gives -2.
        /// </summary>
        public string result;
        public LoginResponseData data;
        public string info;
    }
}
