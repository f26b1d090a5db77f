/*
 * Defines the request envelopes sent to the server and two generic response wrappers, as data
 * contracts. A member's serialized name is the member name exactly as written unless `Name`
 * overrides it. Most request types inherit `CommonParam` or `CommonParam2`, so every request built
 * from them carries flavor, version, OS and MAC fields with defaults filled in when the object is
 * constructed.
 */
using System.Runtime.Serialization;

namespace JalriNix
{
    /// <summary>
    /// Generic reply envelope: a message, a result code string, and a payload of type `T` under the
    /// key "result".
    /// </summary>
    [DataContract()]
    public class Result<T>
    {
        [DataMember()]
        public string msg
        {
            get;
            set;
        }
        [DataMember()]
        public string resultCode
        {
            get;
            set;
        }

        [DataMember()]
        public T result
        {
            get;
            set;
        }
    }
    [DataContract()]
    public class TokenIdParam
    {
        /// <summary>
        /// Maps the C# property `TokenId` to the lower-case "tokenId" key.
        /// </summary>
        [DataMember(Name = "tokenId")]
        public string TokenId { get; set; }
    }
    /// <summary>
    /// Same wire shape as `Result&lt;T&gt;`. Here the "result" key is bound to the property
    /// `resultObject` through `DataMember.Name`.
    /// </summary>
    [DataContract()]
    public class PharResult<T>
    {
        [DataMember()]
        public string msg
        {
            get;
            set;
        }
        [DataMember()]
        public string resultCode
        {
            get;
            set;
        }

        [DataMember(Name = "result")]
        public T resultObject
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Base fields for most requests. The double underscores are part of the serialized key names,
    /// so renaming a property changes the wire key.
    /// </summary>
    [DataContract()]
    public class CommonParam
    {
        [DataMember()]
        public string flavor__
        {
            get;
            set;
        }
        [DataMember()]
        public string ver__
        {
            get;
            set;
        }
        [DataMember()]
        public string serviceId__
        {
            get;
            set;
        }
        /// <summary>
        /// Defaults to "Windows" for every new instance unless the caller overwrites it.
        /// </summary>
        [DataMember()]
        public string os__
        {
            get;
            set;
        } = "Windows";
        /// <summary>
        /// The initializer reads `RequestCachData.Instance.MacId` each time an object is
        /// constructed. A request therefore carries whatever MAC id was cached at that moment, not
        /// one fixed at startup.
        /// </summary>
        [DataMember()]
        public string macId__
        {
            get;
            set;
        } = LORVETRO.Trade.RequestCachData.Instance.MacId;
    }
    /// <summary>
    /// Same as `CommonParam` without `serviceId__`, so requests built on it send no service id key.
    /// </summary>
    [DataContract()]
    public class CommonParam2
    {
        [DataMember()]
        public string flavor__
        {
            get;
            set;
        }
        [DataMember()]
        public string ver__
        {
            get;
            set;
        }
        [DataMember()]
        public string os__
        {
            get;
            set;
        } = "Windows";
        [DataMember()]
        public string macId__
        {
            get;
            set;
        } = LORVETRO.Trade.RequestCachData.Instance.MacId;
    }

    //登录参数
    [DataContract()]
    public class LoginParam : CommonParam2
    {
        /// <summary>
        /// The login request derives from `CommonParam2`, so it sends the account and password plus
        /// the common fields, but no `serviceId__`.
        /// </summary>
        [DataMember()]
        public string userAcct { get; set; }
        [DataMember()]
        public string password { get; set; }
    }
    //查询在线医生
    [DataContract()]
    public class QueryDoctorParam : CommonParam
    {
        [DataMember()]
        public int type { get; set; }
        [DataMember()]
        public string tokenId { get; set; }
    }
    //查询医生详情
    [DataContract()]
    public class QueryDetail : CommonParam
    {
        [DataMember()]
        public string account;
        [DataMember()]
        public string tokenId;
    }
    //查询所有宣传图片
    [DataContract()]
    public class ADInfo : CommonParam
    {
        [DataMember()]
        public int type;
        [DataMember()]
        public string adSource;
        [DataMember()]
        public long storeId;
        [DataMember()]
        public string tokenId;
    }
    //消息数量
    [DataContract()]
    public class QueryConsultRecordCountParam : CommonParam
    {
        [DataMember()]
        public string tokenId;
    }
    //查询消息列表
    [DataContract()]
    public class QueryDrugRecordAbstractParam : CommonParam
    {
        [DataMember()]
        public string tokenId;
        [DataMember()]
        public string startTime;
        [DataMember()]
        public string endTime;
        [DataMember()]
        public int type;
    }
    [DataContract()]
    public class UploadPicParam : CommonParam
    {
        [DataMember()]
        public string tokenId;
        [DataMember()]
        public string authPicUrl;
        [DataMember()]
        public string busiId;
    }

    [DataContract()]
    public class VersionParam : CommonParam
    {
        /// <summary>
        /// Serialized as "type" and "storeId". The inherited common fields are added as well.
        /// </summary>
        [DataMember()]
        public int type
        {
            get;
            set;
        }
        [DataMember()]
        public long storeId//设备id
        {
            get;
            set;
        }
    }

    [DataContract()]
    public class GetUrlParam : CommonParam
    {
        [DataMember()]
        public string tokenId;
    }

    [DataContract()]
    public class GetConfigParam : CommonParam
    {
        [DataMember()]
        public string tokenId;
    }
    //告诉服务器自己开机，这样离线而骗得咨询就可以变为最先咨询
    [DataContract()]
    public class UpdateState : CommonParam
    {
        /// <summary>
        /// Sends its own "macId" key alongside the inherited "macId__". The two are set
        /// independently: only "macId__" gets the automatic default.
        /// </summary>
        [DataMember()]
        public int status;
        [DataMember()]
        public string tokenId;
        [DataMember()]
        public string macId;
    }

    //告诉服务器更新结束
    [DataContract()]
    public class UpdateSoftVersionParam
    {
        /// <summary>
        /// This request does not inherit the common parameters, so only these five keys are sent.
        /// </summary>
        [DataMember()]
        public string softVersion;
        [DataMember()]
        public string macId;
        [DataMember()]
        public string ip;
        [DataMember()]
        public string addr;
        [DataMember()]
        public string networkName;
    }

    [DataContract()]
    public class GetDocDepParam : CommonParam
    {
        [DataMember()]
        public string account;
        [DataMember()]
        public string tokenId;
    }
}
