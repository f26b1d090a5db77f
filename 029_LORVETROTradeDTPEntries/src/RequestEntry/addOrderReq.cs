/*
 * Order-submission payload: buyer contact data, a delivery Region, the chosen delivery option and
 * store identifiers, with one model entry per ordered item. It implements IRequestEntry directly
 * instead of deriving from RequestBase, so it carries no token member.
 */
using LORVETRO.Trade.Interface;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.RequestEntry
{
    [DataContract]
    public class addOrderReq : IRequestEntry
    { 
        [DataMember]
        public string mobile { set; get; }
 
        [DataMember]
        public Region region { set; get; }
        [DataMember]
        public string linkWay { set; get; }
        [DataMember]
        public string userName { set; get; }
        /// <summary>
        /// Each element describes one ordered item; the list has no initializer, so it is null
        /// unless set or deserialized.
        /// </summary>
        [DataMember]
        public List<model> drugs { set; get; }

        /// <summary>
        /// 配送金额
        /// </summary>
        [DataMember]
        public double dispathPrice { set; get; }
        /// <summary>
        /// 配送方式
        /// </summary>
        [DataMember]
        public string dispathId { set; get; }
        /// <summary>
        /// 配送名称
        /// </summary>
        [DataMember]
        public string dispatchName { set; get; }
        [DataMember]
        public string chainId { set; get; }
        [DataMember]
        public string storeId { set; get; }
        [DataMember]
        public string busiId { set; get; }
    }

    /// <summary>
    /// Line item of an order request; its ids are strings, whereas Product in pre_sel_clerkReq uses
    /// int ids, and productPrice is a double while marketprice is kept as a string.
    /// </summary>
    [DataContract]
    public class model
    {
        [DataMember]
        public string goodsId { set; get; }
        [DataMember]
        public string optionId { set; get; }
        [DataMember]
        public int goodsNum { set; get; }
        [DataMember]
        public double productPrice { set; get; }
        [DataMember]
        public string spec { set; get; }
        [DataMember]
        public string title { set; get; }
        [DataMember]
        public string firm { set; get; }
        [DataMember]
        public string marketprice { set; get; }
    }
}
