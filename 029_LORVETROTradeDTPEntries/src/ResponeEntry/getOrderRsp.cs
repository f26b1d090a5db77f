/*
 * Reply for an order-list query: resultCode and msg wrap an OrderResult holding a count and a list
 * of OrderInfo records, each with contact data, a flat address string, totals and its Drug line
 * items. Drug mirrors the model line item of addOrderReq but adds an orderId and names the option
 * OptionId.
 */
using LORVETRO.Trade.Interface;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class getOrderRsp : IResponseEntry
    { 
        [DataMember]
        public int resultCode { set; get; }
        [DataMember]
        public string msg { set; get; }
        [DataMember]
        public OrderResult result { set; get; } 
    }

    [DataContract]
    public class OrderResult
    {
        [DataMember]
        public int count { set; get; }
        [DataMember]
        public List<OrderInfo> list { set; get; } 
    }
    /// <summary>
    /// Has no DataContract, so it is serialized as a plain type with every public property
    /// included; the DataMember marks do not select its members.
    /// </summary>
    public  class OrderInfo
    { 
        /// <summary>
        /// 订单id
        /// </summary>
        [DataMember]
        public string id { set; get; }

        /// <summary>
        /// 订单流水号
        /// </summary>
        [DataMember]
        public string orderId { set; get; }
        /// <summary>
        /// bps 平台订单号
        /// </summary>
        [DataMember]
        public string busiId { set; get; }
        [DataMember]
        public string  mobile { set; get; }
        [DataMember]
        public string address { set; get; }
        [DataMember]
        public string linkWay { set; get; }
        [DataMember]
        public string userName { set; get; }
      
        /// <summary>
        /// No initializer, so it is null when the reply omits drugs.
        /// </summary>
        [DataMember]
        public List<Drug> drugs { get; set; }


        /// <summary>
        /// 开单时间
        /// </summary>
        [DataMember]
        public DateTime createTime { get; set; }

        /// <summary>
        /// 市场备案价
        /// </summary>
        [DataMember]
        public double totalMarket { get; set; }
        /// <summary>
        /// 商品金额
        /// </summary>
        [DataMember]
        public double totalsproduct { get; set; }
        /// <summary>
        /// No total is derived in this class; totalMarket, totalsproduct and dispathPrice are taken
        /// as sent.
        /// </summary>
        [DataMember]
        public double dispathPrice { get; set; }
    }

    [DataContract]
    public class Drug
    {
        /// <summary>
        /// Without DataMember on this DataContract type, id is skipped by both serializers and
        /// stays null after deserialization.
        /// </summary>
        public string id { set; get; }
        /// <summary>
        /// 外部订单号
        /// </summary>
        [DataMember]
        public string orderId { set; get; }
        [DataMember]
        public string goodsId { set; get; }

        /// <summary>
        /// 商品数量
        /// </summary>
        [DataMember]
        public int goodsNum { set; get; }
        [DataMember]
        public string OptionId { set; get; }

        [DataMember]
        public string spec { set; get; }

        /// <summary>
        /// 商品价格
        /// </summary>
        [DataMember]
        public double productPrice { set; get; }
        [DataMember]
        public string title { set; get; }

        /// <summary>
        /// 厂家
        /// </summary>
        [DataMember]
        public string firm { set; get; }
    }

}
