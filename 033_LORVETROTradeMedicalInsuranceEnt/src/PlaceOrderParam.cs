/*
 * Carries the request for placing an order: the appid and token pair, the chain and an optional
 * store, the patient identity and disease codes, and a mac string. It implements IRequestEntry,
 * and DataContract serialization writes each DataMember property under its own name.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.MedicalInsurance.Entries
{
    /// <summary>
    /// storeId is the only member described as optional, but DataMember leaves EmitDefaultValue at
    /// true, so a null storeId is still written out as null rather than left out.
    /// </summary>
    [DataContract]
    public class PlaceOrderParam : IRequestEntry
    {
        /// <summary>
        /// APPID唯一标识以获取相应的关联的门店列表
        /// </summary>
        [DataMember]
        public string appid
        { get; set; }

        /// <summary>
        /// 接口Token，与APPID配对使用，Token的取法，请查看具体的门店对应的《医保线上支付接口使用说明》
        /// </summary>
        [DataMember]
        public string token
        { get; set; }

        /// <summary>
        /// 可选，门店ID，如果url带上?from=xxx【xxx=门店ID】参数则可以不用填，优先取参数里的from=门店ID的值
        /// 如果没有，则取用户微信授权匹配的第一个门店的ID
        /// </summary>
        [DataMember]
        public string storeId
        { get; set; }

        /// <summary>
        /// 必填：某个医保监控连锁的唯一编码
        /// </summary>
        [DataMember]
        public string chainId
        { get; set; }

        /// <summary>
        /// 必填：用户的一个医保身份类型，
        /// 比如：门店第一次病人（ZCSI003）。
        /// 与患者身份确定由该项决定
        /// </summary>
        [DataMember]
        public string ysbm
        { get; set; }

        /// <summary>
        /// 必填：门店所有病种的一个代码，比如普通病(ZCOW001)。
        /// 与患者身份确定由该项决定
        /// </summary>
        [DataMember]
        public string ksbm
        { get; set; }

        /// <summary>
        /// 必填：客户端生成的MAC文件
        /// </summary>
        [DataMember]
        public string mac
        { get; set; }

    }
}
