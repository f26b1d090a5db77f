/*
 * Row model for one ERP order: times, status text, amount, ids and the related ERPTransactionRSP.
 * It derives from ObservableObject, but every property is a plain auto-property, so changes after
 * binding do not reach the view.
 */
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using GalaSoft.MvvmLight;
using System;

namespace LORVETRO.UI.View.Mode
{
    public class ERPOrderItem : ObservableObject
    {
        public DateTime createTime { get; set; }
        //支付状态
        public string status { get; set; }
        //实付金额
        public double amount { get; set; }
        public string orderId { get; set; }
        public string type { get; set; }
        public DateTime payTime { get; set; }
        public string uniquenessId { get; set; }
        public string wwzStoreId { get; set; }
        public ERPTransactionRSP TransactionInfo { get; set; }
        public string orderStatus { get; set; }
        public string payType { get; set; }
    }
}
