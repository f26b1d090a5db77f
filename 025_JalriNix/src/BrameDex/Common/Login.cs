/*
 * Defines the Newtonsoft.Json request and response shapes for checking a phone account and
 * registering a user. CheckPhoneNumber and Register start every string at empty, so each key is
 * always sent. They carry the same SC, V_DEVICE_NUMBER, method and service keys as the other
 * request types in this namespace. Each reply wraps a result and an info string around a user
 * record: CheckPhoneResponse carries CheckPhoneData under userInfo, and RegisterResponse carries
 * RegisterUserData under user.
 */
using Newtonsoft.Json;

namespace JalriNix.BrameDex.Common
{
    /// <summary>
    /// 手机号校验接口请求
    /// </summary>
    public class CheckPhoneNumber
    {
        /// <summary>
        /// The request uses the lower camel-case key logonAcct, while the reply data carries the
        /// same account under LOGON_ACCT.
        /// </summary>
        [JsonProperty("logonAcct")]
        public string LogonAcct { get; set; } = "";

        /// <summary>
        /// Sent as a string here, while the reply's USER_TYPE_ID is read as a double, so a value
        /// sent as "1" comes back as 1.0.
        /// </summary>
        [JsonProperty("userTypeId")]
        public string UserTypeId { get; set; } = "";

        [JsonProperty("SC")]
        public string SC { get; set; } = "";

        [JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";

        [JsonProperty("method")]
        public string Method { get; set; } = "";

        [JsonProperty("service")]
        public string Service { get; set; } = "";
    }

    /// <summary>
    /// 手机ID校验接口返回数据
    /// </summary>
    public class CheckPhoneData
    {
        /// <summary>
        /// These members match RegisterUserData except that this record has SEX and ICON_URL where
        /// that one has FROM_SRC.
        /// </summary>
        [JsonProperty("USER_STATUS")]
        public string UserStatus { get; set; }

        [JsonProperty("SEX")]
        public double Sex { get; set; }
        [JsonProperty("HIS_USER_ID")]
        public string HisUserId { get; set; }
        /// <summary>
        /// A non-nullable long, so a null USER_ID fails deserialization instead of reading as zero.
        /// </summary>
        [JsonProperty("USER_ID")]
        public long UserId { get; set; }
        [JsonProperty("NICK_NAME")]
        public string NickName { get; set; }
        [JsonProperty("IS_ACTIVE")]
        public string IsActive { get; set; }
        [JsonProperty("LOGON_PWD")]
        public string LogonPwd { get; set; }
        [JsonProperty("USER_UNIQUE_ID")]
        public string UserUniqueId { get; set; }
        [JsonProperty("LOGON_ACCT")]
        public string LogonAcct { get; set; }
        [JsonProperty("STATUS")]
        public string Status { get; set; }
        [JsonProperty("ICON_URL")]
        public string IconUrl { get; set; }
        [JsonProperty("LOGIN_STATUS")]
        public string LoginStatus { get; set; }
        [JsonProperty("USER_TYPE_ID")]
        public double UserTypeId { get; set; }
        [JsonProperty("OP_TIME")]
        public string OpTime { get; set; }
        [JsonProperty("CREATE_TIME")]
        public string CreateTime { get; set; }
        [JsonProperty("RN")]
        public double RN { get; set; }
        [JsonProperty("MOBILE")]
        public string Mobile { get; set; }
    }

    /// <summary>
    /// 手机号校验接口返回
    /// </summary>
    public class CheckPhoneResponse
    {
        [JsonProperty("result")]
        public string result;

        /// <summary>
        /// Stays null when the reply has no userInfo key, so callers reading it must allow for
        /// null.
        /// </summary>
        [JsonProperty("userInfo")]
        public CheckPhoneData userInfo;

        [JsonProperty("info")]
        public string info;
    }

    /// <summary>
    /// 注册接口请求
    /// </summary>
    public class Register
    {
        /// <summary>
        /// Carries the same account text under both logonAcct and mobile keys. The caller sets each
        /// one separately, since neither is derived from the other.
        /// </summary>
        [JsonProperty("isNeedSMS")]
        public string IsNeedSms { get; set; } = "";

        [JsonProperty("logonAcct")]
        public string LogonAcct { get; set; } = "";

        [JsonProperty("mobile")]
        public string Mobile { get; set; } = "";
    
        [JsonProperty("SC")]
        public string SC { get; set; } = "";
    
        [JsonProperty("V_DEVICE_NUMBER")]
        public string VDeviceNumber { get; set; } = "";
    
        [JsonProperty("method")]
        public string Method { get; set; } = "";

        [JsonProperty("service")]
        public string Service { get; set; } = "";
    }

    public class RegisterUserData
    {
        /// <summary>
        /// The user record returned after registration. Its numeric members are non-nullable, so a
        /// null USER_ID, USER_TYPE_ID or RN stops deserialization.
        /// </summary>
        [JsonProperty("USER_STATUS")]
        public string UserStatus { get; set; }
        [JsonProperty("FROM_SRC")]
        public string FromSrc { get; set; }
        [JsonProperty("HIS_USER_ID")]
        public string HisUserId { get; set; }
        [JsonProperty("USER_ID")]
        public long UserId { get; set; }
        [JsonProperty("NICK_NAME")]
        public string NickName { get; set; }
        [JsonProperty("IS_ACTIVE")]
        public string IsActive { get; set; }
        [JsonProperty("LOGON_PWD")]
        public string LogonPwd { get; set; }
        [JsonProperty("USER_UNIQUE_ID")]
        public string UserUniqueId { get; set; }
        [JsonProperty("LOGON_ACCT")]
        public string LogonAcct { get; set; }
        [JsonProperty("STATUS")]
        public string Status { get; set; }

        [JsonProperty("LOGIN_STATUS")]
        public string LoginStatus { get; set; }
        [JsonProperty("USER_TYPE_ID")]
        public double UserTypeId { get; set; }
        [JsonProperty("OP_TIME")]
        public string OpTime { get; set; }
        [JsonProperty("CREATE_TIME")]
        public string CreateTime { get; set; }
        [JsonProperty("RN")]
        public double RN { get; set; }
        [JsonProperty("MOBILE")]
        public string Mobile { get; set; }
    }

    /// <summary>
    /// 注册返回数据
    /// </summary>
    public class RegisterResponse
    {
        [JsonProperty("result")]
        public string result;

        /// <summary>
        /// Null when the reply lacks a user key. In that case info is the remaining text to inspect
        /// beside result.
        /// </summary>
        [JsonProperty("user")]
        public RegisterUserData user;

        [JsonProperty("info")]
        public string info;
    }
}
