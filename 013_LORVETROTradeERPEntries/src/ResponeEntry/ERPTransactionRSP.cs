/*
 * Transaction record with order id, a double amount, a type code, creation and pay times, status
 * and two identifiers; every member except amount is a string.
 */
using System;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.ResponeEntry
{
    [DataContract]
    public class ERPTransactionRSP
    {
        /// <summary>
        /// 订单号
        /// </summary>
        [DataMember]
        public String orderId { get; set; }
        /// <summary>
        /// 订单金额
        /// </summary>
        [DataMember]
        public double amount { get; set; }
        /// <summary>
        /// 交易类型 1030:微信 1060:支付宝 1080银联
        /// </summary>
        [DataMember]
        public String type { get; set; }

        /// <summary>
        /// createTime and payTime are plain strings, so no date format is enforced when they are
        /// deserialized.
        /// </summary>
        [DataMember]
        public String createTime { get; set; }
        [DataMember]
        public String payTime { get; set; }
        [DataMember]
        public String status { get; set; }
        [DataMember]
        public String uniquenessId{ get; set; }
        [DataMember]
        public String wwzStoreId { get; set; }

    }
}
