/*
 * One recommended drug line for a business: drug id and name, quantity, price, OTC and type codes,
 * spec, month age and recommendation time as a string.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class RecommendDrugInfoRes
    {
        [DataMember]
        public long busiId { get; set; }
        [DataMember]
        public long drugId { get; set; }
        [DataMember]
        public string drugName { get; set; }
        /// <summary>
        /// Quantity is a double, so fractional amounts pass through unchanged.
        /// </summary>
        [DataMember]
        public double drugNum { get; set; }
        [DataMember]
        public long otc { get; set; }
        [DataMember]
        public double price { get; set; }
        [DataMember]
        public string recommendTime { get; set; }
        [DataMember]
        public long type { get; set; }
        [DataMember]
        public string spec { get; set; }
        [DataMember]
        public int monthAge { get; set; }
        [DataMember]
        public string code { get; set; }

        /// <summary>
        /// A public field rather than a property, and DataMember still includes it.
        /// </summary>
        [DataMember]
        public long rcmdDetId;
    }
}
