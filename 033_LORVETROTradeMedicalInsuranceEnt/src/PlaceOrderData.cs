/*
 * Describes one placed order as plain strings: its ids, price, creation and payment times, payment
 * status and payment URL. As a DataContract with no logic, it leaves any parsing of times, prices
 * or status codes to the code that reads it.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.MedicalInsurance.Entries
{
    /// <summary>
    /// Every value is a string, so payStatus must be matched against its two-digit codes as text:
    /// "01" marks success, while "1" would match none of the listed codes.
    /// </summary>
    [DataContract]
    public class PlaceOrderData
    {
        /// <summary>
        /// 必填：商家订单的主键订单ID，生成二维码：可以和流水号字段的值是同一个值
        /// </summary>
        [DataMember]
        public string id
        { get; set; }

        /// <summary>
        /// 说明：医保连锁ID
        /// </summary>
        [DataMember]
        public string chainId
        { get; set; }

        /// <summary>
        /// 必填：门店ID
        /// </summary>
        [DataMember]
        public string storeId
        { get; set; }

        /// <summary>
        /// 必填：订单的流水号，支付成功回调地址字段“flowId”的值
        /// </summary>
        [DataMember]
        public string flowId
        { get; set; }

        /// <summary>
        /// 必填：商家订单的价格
        /// </summary>
        [DataMember]
        public string totalPrice
        { get; set; }

        /// <summary>
        /// 必填：订单的创建时间，格式：yyyy-MM-dd HH:mm:ss
        /// </summary>
        [DataMember]
        public string createTime
        { get; set; }

        /// <summary>
        /// 必填：支付状态：00：待支付；30：处理中；50：超时未支付；01：支付成功；02：支付失败；03：发起退款；04：支付关闭
        /// </summary>
        [DataMember]
        public string payStatus
        { get; set; }

        /// <summary>
        /// 必填：支付的时间，格式:yyyy-MM-dd HH:mm:ss
        /// </summary>
        [DataMember]
        public string payTime
        { get; set; }

        /// <summary>
        /// 必填：医保的处方相关的ID，撤销支付的时候需要
        /// </summary>
        [DataMember]
        public string ybId
        { get; set; }

        /// <summary>
        /// 必填：支付的url
        /// </summary>
        [DataMember]
        public string wxUrl
        { get; set; }

        /// <summary>
        /// No DataMember here sets a Name, so each property, this one included, is serialized under
        /// its own lowercase name, and renaming it renames its key.
        /// </summary>
        [DataMember]
        public string mac
        { get; set; }

    }
}
