/*
 * Request entry holding only a type, a terminal number and a mac, each serialized under its
 * property name.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;
namespace LORVETRO.Trade.WeChatSer.Entries.RequestEntry
{
    [DataContract]
    public class GetMedicalInsuranceConsultParam : IRequestEntry
    {
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string storeId { get; set; }
        [DataMember]
        public string mac { get; set; }
    }
}
