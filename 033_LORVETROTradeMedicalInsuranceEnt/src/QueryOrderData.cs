/*
 * Holds the order details that a query returns. It has every field of PlaceOrderData except wxUrl,
 * plus payer details such as name, phone, openId and identity, and several coded fields. All
 * members are strings serialized under their property names, so times, prices and status codes
 * arrive as text for callers to parse.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.MedicalInsurance.Entries
{
    [DataContract]
    public class QueryOrderData
    {
        /// <summary>
        /// 必填：医保连锁ID
        /// </summary>
        [DataMember]
        public string chainId
        { get; set; }

        /// <summary>
        /// 必填：订单创建时间
        /// </summary>
        [DataMember]
        public string createTime
        { get; set; }

        /// <summary>
        /// 必填：流水号，商家的订单ID值和流水号是同一个
        /// </summary>
        [DataMember]
        public string flowId
        { get; set; }

        /// <summary>
        /// 必填：商家的订单ID，生成二维码的时候传入的id字段的值
        /// </summary>
        [DataMember]
        public string id
        { get; set; }

        /// <summary>
        /// 说明：参保人身份证号,本参数仅限市民卡业务银行渠道支付方式或者三甲医院直连支付方式有效，如果商家是市民卡银行渠道商家支付此值为必填。
        /// </summary>
        [DataMember]
        public string identity
        { get; set; }

        /// <summary>
        /// 必填：加密的mac文件
        /// </summary>
        [DataMember]
        public string mac
        { get; set; }

        [DataMember]
        public string name
        { get; set; }

        [DataMember]
        public string openId
        { get; set; }

        [DataMember]
        public string ordertype
        { get; set; }

        /// <summary>
        /// Like PlaceOrderData.payStatus, this is text, so codes such as "00" for pending must be
        /// compared with their leading zero.
        /// </summary>
        [DataMember]
        public string payStatus
        { get; set; }

        [DataMember]
        public string payTime
        { get; set; }

        [DataMember]
        public string phone
        { get; set; }

        [DataMember]
        public string ptmzskbz
        { get; set; }

        [DataMember]
        public string storeId
        { get; set; }

        [DataMember]
        public string totalPrice
        { get; set; }

        [DataMember]
        public string ybId
        { get; set; }

        [DataMember]
        public string yltclb
        { get; set; }

        [DataMember]
        public string ysbm
        { get; set; }

        /// <summary>
        /// It shares its name with QueryOrderParam.sessionId, so both serialize under the same key.
        /// </summary>
        [DataMember]
        public string sessionId { get; set; }
    }
}
