/*
 * Asks for doctor details by a list of accounts. accounts is a field and stays null until
 * assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class GetDoctorsDetailReq : TokenIdParam
    {
        [DataMember]
        public List<string> accounts;
    }
}
