/*
 * Submits a grade and reason for a business. busiId is a string here, and tokenId is not filled
 * automatically.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class SubmitEvaluation:CommonParam
    {
        [DataMember]
        public string busiId;
        [DataMember]
        public string grade;
        [DataMember]
        public string tokenId;
        [DataMember]
        public string code;
        [DataMember]
        public string reason;
    }
}
