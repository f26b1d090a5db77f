/*
 * Order-list query filtered by storeId and phone and paged by page and rows; both ints stay 0 when
 * left unset.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.RequestEntry
{
    [DataContract]
    public class getOrderReq : IRequestEntry
    {
        [DataMember]
        public string storeId { set; get; }
        [DataMember]
        public int page { set; get; }
        [DataMember]
        public int rows { set; get; }
        [DataMember]
        public string phone { set; get; }
    }



}
