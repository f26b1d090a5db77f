/*
 * Implements IRequestEntry directly, so it sends only storeId, without appid, token or mac.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.ERP.Entries.RequestEntry
{
    [DataContract]
    public class GetYibaoStorePayRequest : IRequestEntry
    {
        [DataMember]
        public long storeId { get; set; }
    }
}
