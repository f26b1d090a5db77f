/*
 * Request sent when a video assistant entry is chosen, giving type, store, chain and region;
 * regionId is a string while the other ids are long integers.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    // 请求——选中播药精灵返回内容
    [DataContract]
    public class ChooseCVideoDoctorParam : TokenIdParam
    {
        [DataMember]
        public long type { get; set;}

        [DataMember]
        public long storeId { get; set;}

        [DataMember]
        public long chainId { get; set;}

        [DataMember]
        public string regionId { get; set; }
    }
}
