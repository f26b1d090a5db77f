/*
 * Requests chronic-disease register entries for a list of business ids, with the token supplied by
 * TokenIdParam.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class GetChronicDiseaseRegisterListParam : TokenIdParam
    {
        [DataMember]
        public List<long> businessIds { get; set; }
    }
}
