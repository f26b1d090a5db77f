/*
 * Serializable request entry carrying an apprNumber string, storeId and chainId identifiers, and
 * two int fields, type and target, each sent as a data member.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.DrugSelection.Entries
{
    [DataContract]
    public class SearchSaleDrugByApprNumberReq : IRequestEntry
    {
        [DataMember]
        public int type { get; set; }

        [DataMember]
        public long storeId { get; set; }

        [DataMember]
        public long chainId { get; set; }

        [DataMember]
        public string apprNumber { get; set; }

        [DataMember]
        public int target { get; set; }
    }
}
