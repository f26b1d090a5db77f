/*
 * Defines the data contracts that server replies are read into, plus two request types. Only
 * members marked `DataMember` take part in data-contract serialization. Those members keep their
 * C# names as wire keys, so renaming a field changes what the server must send.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalriNix
{
    /// <summary>
    /// Generic configuration entry. A key can carry a numeric `value`, a text `strValue`, or both.
    /// </summary>
    [DataContract()]
    public class KeyValue
    {
        [DataMember()]
        public string key { get; set; }
        [DataMember()]
        public int value { get; set; }
        [DataMember()]
        public string strValue { get; set; }
    }
    [DataContract()]
    public class OnlineDoctorInfo
    {
        [DataMember()]
        public string account { get; set; }
        /// <summary>
        /// Read as a long here, while `DoctorDetail` declares `busiCount` as a string. Each class
        /// must match the JSON type of its own reply.
        /// </summary>
        [DataMember()]
        public long busiCount { get; set; }
        [DataMember()]
        public string grade { get; set; }
        [DataMember()]
        public long status { get; set; }
        [DataMember()]
        public long hospitalId { get; set; }
        [DataMember()]
        public int queue { get; set; }

        //经纬度
        [DataMember()]
        public string dispatchAddr { get; set; }
    }
    //查询医生详情
    [DataContract()]
    public class DoctorDetail
    {
        [DataMember()]
        public string account { get; set; }
        [DataMember()]
        public string avatar { get; set; }
        [DataMember()]
        public string busiCount { get; set; }
        [DataMember()]
        public string fullName { get; set; }
        [DataMember()]
        public string grade { get; set; }
        [DataMember()]
        public string profession { get; set; }
        [DataMember()]
        public string profile { get; set; }
        [DataMember()]
        public long time { get; set; }
        [DataMember()]
        public string title { get; set; }
        [DataMember()]
        public long dpmtId { get; set; }
        [DataMember()]
        public string dpmtName { get; set; }
        [DataMember()]
        public string regPic { get; set; }
        [DataMember()]
        public string cnName { get; set; }
        [DataMember()]
        public long supDpmtId { get; set; }
        [DataMember()]
        public string supDpmtName { get; set; }
    }
    /// <summary>
    /// Server endpoint entry. `ip` and `port` are kept apart from `domain`, and `type` tells the
    /// entries apart.
    /// </summary>
    [DataContract()]
    public class UrlRes
    {
        [DataMember()]
        public long id;
        [DataMember()]
        public string ip;
        [DataMember()]
        public long port;
        [DataMember()]
        public string remark;
        [DataMember()]
        public long type;
        [DataMember()]
        public string domain;//远程接口
    }

    //查询所有的广告图
    [DataContract()]
    public class ADInfoRes
    {
        /// <summary>
        /// Ad record. `Window1` keeps only records whose `adMoudle` is 7 and whose `localPath` is
        /// non-empty.
        /// </summary>
        [DataMember()]
        public long adId;
        [DataMember()]
        public string adName;
        [DataMember()]
        public string adPath;
        [DataMember()]
        public string coverPicture;
        /// <summary>
        /// Carried as a data member, so it travels with the rest of the serialized record.
        /// </summary>
        [DataMember()]
        public string localPath;//本地位置
        [DataMember()]
        public int adMoudle;
        [DataMember()]
        public int playNum;
        /// <summary>
        /// Holds several image addresses for ads that play more than one picture.
        /// </summary>
        [DataMember()]
        public List<string> picPaths;//多图播放地址
        [DataMember()]
        public int groupId;//分组ID
        [DataMember()]
        public int linkAdId;//广告之间跳转使用
        /// <summary>
        /// The fields from here down have no `DataMember` attribute, so data-contract serialization
        /// skips them. They keep their defaults unless code sets them.
        /// </summary>
        public int Source;//区分广告来自服务器还是本地
        public string CreateId;
        public List<string> ImpUrls;
        public List<string> ClickUrls;
        public List<string> StartUrls;
        public List<string> OverUrls;
    }

    //获取配置信息
    [DataContract()]
    public class FunctionConfigRes
    {
        /// <summary>
        /// Holds the whole configuration as a list of `KeyValue` entries, which callers search by
        /// key.
        /// </summary>
        [DataMember()]
        public List<KeyValue> configInfo { get; set; }
    }
    //搜索图片
    [DataContract()]
    public class SearchPicRes
    {
        [DataMember()]
        public string Path { get; set; }
    }

    /// <summary>
    /// Links a doctor account to a department and its parent department, with both IDs and names.
    /// </summary>
    [DataContract()]
    public class DocDepInfo
    {
        [DataMember()]
        public string account;
        [DataMember()]
        public long id;
        [DataMember()]
        public long supDeptId;
        [DataMember()]
        public string supDeptName;
        [DataMember()]
        public long deptId;
        [DataMember()]
        public string deptName;
    }

    [DataContract()]
    public class GetProveDataRequestParam : CommonParam
    {
        /// <summary>
        /// Derives from `CommonParam`, so the common fields are sent along with account, token and
        /// hospital id.
        /// </summary>
        [DataMember()]
        public string account;
        [DataMember()]
        public string tokenId;
        [DataMember()]
        public long hospitalId;
    }

    [DataContract()]
    public class GetProveDataResponseParam
    {
        [DataMember()]
        public string regPic;
        /// <summary>
        /// Reply paired with `GetProveDataRequestParam`. It carries two picture strings, `regPic`
        /// and `comPic`.
        /// </summary>
        [DataMember()]
        public string comPic;
    }
    /// <summary>
    /// 根据手机号码获取处方列表
    /// </summary>
    [DataContract()]
    public class GetPhonePresParam : CommonParam
    {
        /// <summary>
        /// 医生登录后返回的会话编号
        /// </summary>
        [DataMember()]
        public string tokenId;
        /// <summary>
        /// 手机号
        /// </summary>
        [DataMember()]
        public string phone;
        /// <summary>
        /// 页面
        /// </summary>
        [DataMember()]
        public int page;
        /// <summary>
        /// 每页行数
        /// </summary>
        [DataMember()]
        public int rows;
    }
    /// <summary>
    /// 根据手机号码获取处方列表
    /// </summary>
    [DataContract()]
    public class GetPhonePresRsp
    {
        /// <summary>
        /// 根据手机号码获取处方列表
        /// </summary>
        [DataMember()]
        public List<GetPhonePresItem> result;
        /// <summary>
        /// 总记录数
        /// </summary>
        [DataMember()]
        public long num;
    }
}
