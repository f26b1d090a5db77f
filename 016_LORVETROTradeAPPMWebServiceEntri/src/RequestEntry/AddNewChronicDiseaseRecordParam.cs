/*
 * Request that adds a registration record for a chronic-disease appointment, giving the business
 * and store ids, the store name and a string startTime, on top of TokenIdParam.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    // 请求——添加新的挂号记录(慢病预约)
    [DataContract]
    public class AddNewChronicDiseaseRecordParam : TokenIdParam
    {
        [DataMember]
        public long businessId{ get; set;}
        [DataMember]
        public long storeId{ get; set;}
        [DataMember]
        public string storeName{ get; set;}
        [DataMember]
        public string startTime{ get; set;}
    }
}
