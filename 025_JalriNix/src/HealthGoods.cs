/*
 * Request and response contracts for binding a prescription to a phone, the ToC configuration
 * query, photo upload, and the health goods classify, list and detail calls. Each request class
 * here derives from CommonParam and carries a tokenId alongside its own keys, while the response
 * classes have no base type. Members are opt-in: only those marked [DataMember] travel, under
 * their exact C# names, so renaming one changes the wire format. Some classes use public fields
 * and others auto-properties, and the data contract rules treat both alike.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalriNix
{
    /// <summary>
    /// 绑定电子处方请求
    /// </summary>
    [DataContract]
    public class BindPhonePresParam : CommonParam
    {
        /// <summary>
        /// busiId is a long here but a string on GetPhonePresItem, so a value taken from that
        /// record has to be parsed before it is set on this request.
        /// </summary>
        [DataMember]
        public long busiId { get; set; }

        [DataMember]
        public string tokenId { get; set; }

        [DataMember]
        public string phone { get; set; }

        [DataMember]
        public string code { get; set; }
    }

    /// <summary>
    /// 健康馆ToC配置查询
    /// </summary>
    [DataContract]
    public class PatrolAuthorizeReq : CommonParam
    {
        /// <summary>
        /// These are public fields rather than properties. [DataMember] serializes a field the same
        /// way, so they can become properties without changing the wire format as long as the names
        /// stay the same.
        /// </summary>
        [DataMember]
        public string account;

        [DataMember]
        public string tokenId;
    }

    /// <summary>
    /// 健康馆ToC配置查询
    /// </summary>
    [DataContract]
    public class PatrolAuthorizeRsp
    {
        [DataMember]
        public string account;

        [DataMember]
        public string name;

        /// <summary>
        /// sex is an int and birthday a plain string, so any date parsing or validation is left to
        /// the caller.
        /// </summary>
        [DataMember]
        public int sex;

        [DataMember]
        public string birthday;

        [DataMember]
        public string tel;
    }

    /// <summary>
    /// The photo is sent as a url string alongside the account and token, not as image bytes.
    /// </summary>
    [DataContract]
    public class UploadPhotoReq : CommonParam
    {
        [DataMember]
        public string tokenId;

        [DataMember]
        public string url;

        [DataMember]
        public string account;
    }

    /// <summary>
    /// 获取商品分类请求
    /// </summary>
    [DataContract]
    public class GetHealthClassifyReq : CommonParam
    {
        /// <summary>
        /// Only the token is sent. Each GetHealthClassifyRsp carries one id and name pair.
        /// </summary>
        [DataMember]
        public string tokenId;
    }

    /// <summary>
    /// 获取商品分类响应
    /// </summary>
    [DataContract]
    public class GetHealthClassifyRsp
    {
        /// <summary>
        /// 商品分类id
        /// </summary>
        [DataMember]
        public long id { get; set; }

        /// <summary>
        /// 商品分类名称
        /// </summary>
        [DataMember]
        public string name { get; set; }

    }

    /// <summary>
    /// 获取商品列表请求
    /// </summary>
    [DataContract]
    public class GetHealthGoodsListReq : CommonParam
    {
        [DataMember]
        public string tokenId;

        /// <summary>
        /// id is a long, the same type as GetHealthClassifyRsp.id, so a value from that response
        /// can be passed without conversion.
        /// </summary>
        [DataMember]
        public long id;

        /// <summary>
        /// page and rows are plain ints with no default or range enforced here, so they serialize
        /// as 0 when left unset.
        /// </summary>
        [DataMember]
        public int page;
        [DataMember]
        public int rows;
    }

    /// <summary>
    /// 获取商品列表响应
    /// </summary>
    [DataContract]
    public class GetHealthGoodsListRsp
    {
        /// <summary>
        /// result holds the returned items and is null when absent. num is a separate long sent by
        /// the service and is not computed from result.Count, so the two values can differ.
        /// </summary>
        [DataMember]
        public List<GetHealthGoodsRspItem> result { get; set; }

        [DataMember]
        public long num { get; set; }

    }

    /// <summary>
    /// The prices are doubles, so sums and comparisons carry binary floating-point rounding. Format
    /// them for display rather than comparing them exactly; for example, 0.1 + 0.2 does not equal
    /// 0.3.
    /// </summary>
    [DataContract]
    public class GetHealthGoodsRspItem
    {
        /// <summary>
        /// 商品库关联id
        /// </summary>
        [DataMember]
        public long id { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [DataMember]
        public string name { get; set; }
        /// <summary>
        /// 市场价
        /// </summary>
        [DataMember]
        public double discountPrice { get; set; }
        /// <summary>
        /// 销售价
        /// </summary>
        [DataMember]
        public double sellingPrice { get; set; }
        /// <summary>
        /// 分类id
        /// </summary>
        [DataMember]
        public long classifyId { get; set; }
        /// <summary>
        /// 定制图片URL
        /// </summary>
        [DataMember]
        public string customizedPic { get; set; }
        /// <summary>
        /// 销售数量
        /// </summary>
        [DataMember]
        public int buyNum { get; set; }
        /// <summary>
        /// 商品具体名
        /// </summary>
        [DataMember]
        public string commodityName { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        [DataMember]
        public int commodityType { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        [DataMember]
        public string briefIntroduction { get; set; }
        /// <summary>
        /// 卖点
        /// </summary>
        [DataMember]
        public string sellingPoint { get; set; }
        /// <summary>
        /// 发货时间
        /// </summary>
        [DataMember]
        public string deliveryTime { get; set; }
        /// <summary>
        /// 剩余数量
        /// </summary>
        [DataMember]
        public int leftNum { get; set; }
        /// <summary>
        /// sellpointList is a list that sits alongside the single sellingPoint string. The two are
        /// separate members, and neither is filled from the other.
        /// </summary>
        [DataMember]
        public List<string> sellpointList { get; set; }
    }

    /// <summary>
    /// 获取商品详情请求
    /// </summary>
    [DataContract]
    public class GetHealthGoodsDetails : CommonParam
    {
        [DataMember]
        public string tokenId;
        /// <summary>
        /// goodsId is a long, the same type as GetHealthGoodsRspItem.id.
        /// </summary>
        [DataMember]
        public long goodsId;
    }

    /// <summary>
    /// 获取商品详情响应
    /// </summary>
    [DataContract]
    public class GetHealthGoodsDetailsRsp
    {
        /// <summary>
        /// 店铺推送的商品id
        /// </summary>
        [DataMember]
        public long id { get; set; }
        /// <summary>
        /// 商品表的id
        /// </summary>
        [DataMember]
        public long commodityId { get; set; }
        /// <summary>
        /// 推送商品的名称
        /// </summary>
        [DataMember]
        public string name { get; set; }
        /// <summary>
        /// 市场价（商品表的)
        /// </summary>
        [DataMember]
        public double discountPrice { get; set; }
        /// <summary>
        /// 销售价(运营活动模板里配置的价格)
        /// </summary>
        [DataMember]
        public double sellingPrice { get; set; }
        /// <summary>
        /// 商品限购的开始时间
        /// </summary>
        [DataMember]
        public string startTime { get; set; }
        /// <summary>
        /// 商品限购的结束时间
        /// </summary>
        [DataMember]
        public string endTime { get; set; }
        /// <summary>
        /// 商品具体的名称
        /// </summary>
        [DataMember]
        public string commodityName { get; set; }
        /// <summary>
        /// 商品的主图url
        /// </summary>
        [DataMember]
        public string coverPic { get; set; }
        /// <summary>
        /// 详情图url
        /// </summary>
        [DataMember]
        public string pic1 { get; set; }
        /// <summary>
        /// 详情图url
        /// </summary>
        [DataMember]
        public string pic2 { get; set; }
        /// <summary>
        /// 详情图url
        /// </summary>
        [DataMember]
        public string pic3 { get; set; }
        /// <summary>
        /// 详情图url
        /// </summary>
        [DataMember]
        public string pic4 { get; set; }
        /// <summary>
        /// 详情图url
        /// </summary>
        [DataMember]
        public string pic5 { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        [DataMember]
        public int type { get; set; }
        /// <summary>
        /// 包邮时,传-1.
        /// </summary>
        [DataMember]
        public double postage { get; set; }
        /// <summary>
        /// 厂商id
        /// </summary>
        [DataMember]
        public long manufacturerId { get; set; }
        /// <summary>
        /// 发货时间
        /// </summary>
        [DataMember]
        public string deliveryTime { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        [DataMember]
        public string briefIntroduction { get; set; }
        /// <summary>
        /// 卖点
        /// </summary>
        [DataMember]
        public string sellingPoint { get; set; }
        /// <summary>
        /// 厂商名称
        /// </summary>
        [DataMember]
        public string manufacturerName { get; set; }
        /// <summary>
        /// 系统时间
        /// </summary>
        [DataMember]
        public string sysDate { get; set; }
        /// <summary>
        /// 商品封面图地址
        /// </summary>
        [DataMember]
        public List<string> imageList { get; set; }
        /// <summary>
        /// leftNum and numPerUser are public fields among properties. They serialize the same way
        /// and are 0 when missing from the data.
        /// </summary>
        [DataMember]
        public int leftNum;
        [DataMember]
        public int numPerUser;
        /// <summary>
        /// 规格
        /// </summary>
        [DataMember]
        public string parameter { get; set; }
        /// <summary>
        /// 推荐医生
        /// </summary>
        [DataMember]
        public List<Doctor> doctors { get; set; }
    }

    /// <summary>
    /// One entry of GetHealthGoodsDetailsRsp.doctors. That list is null when the response omits it.
    /// </summary>
    [DataContract]
    public class Doctor
    {
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public string account { get; set; }
        [DataMember]
        public string dpmtName { get; set; }
        [DataMember]
        public string fullName { get; set; }
        [DataMember]
        public string avatar { get; set; }
        [DataMember]
        public string profession { get; set; }
        [DataMember]
        public string profile { get; set; }
        /// <summary>
        /// hospitalId is a long. Every other member except type is a string.
        /// </summary>
        [DataMember]
        public long hospitalId { get; set; }
        [DataMember]
        public string cnName { get; set; }
    }
}
