/*
 * Stores a recipe amount as a double for the business given by busiId and code, with the cached
 * token.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class SaveRecipeAmountParam : TokenIdParam
    {
        [DataMember]
        public long busiId { get; set; }
        [DataMember]
        public string code { get; set; }
        [DataMember]
        public double amount { get; set; }
    }
}
