/*
 * Requests the status of all doctors by type and classifyId, with the token from TokenIdParam.
 */
using System;
using System.Collections.Generic;using System.Text;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class getAllDoctorStatusReq : TokenIdParam
    {
        [DataMember]
        public int type { get; set; }
        [DataMember]
        public string classifyId { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays null rather than becoming 0.
        /// </summary>
        [DataMember]
        public Nullable<int> zycf { get; set; }




    }
}
