/*
 * Request saving prescription pictures for a store: the store id, a list of picture strings and a
 * type code.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace LORVETRO.Trade.APPMWebService.Entries
{
    // 请求——保存门店处方图片
    [DataContract]
    public class SaveStoreRecipePicsReq : RequestEntry.TokenIdParam
    {
        [DataMember]
        public long storeId { get; set; }
        [DataMember]
        public List<string> pics { get; set; }
        [DataMember]
        public int type { get; set; }
    }
}
