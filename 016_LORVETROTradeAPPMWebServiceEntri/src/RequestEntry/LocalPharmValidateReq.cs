/*
 * Extends QueryDetail with a password field for validating a local pharmacist.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class LocalPharmValidateReq : QueryDetail
    {
        [DataMember]
        public string password;
    }
}
