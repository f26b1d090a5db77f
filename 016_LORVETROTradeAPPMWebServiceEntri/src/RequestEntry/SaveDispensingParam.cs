/*
 * Saves the name of the person dispensing for one business, keyed by busiId and code. These are
 * public fields.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class SaveDispensingParam : TokenIdParam
    {
        [DataMember]
        public long busiId;
        [DataMember]
        public string dispensingName;
        [DataMember]
        public string code;
    }
}
