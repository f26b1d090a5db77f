/*
 * Doctor list query with store, platform, version and filter flags, plus optional lists of
 * diagnosis codes and title ids. The token comes from TokenIdParam.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class GetDoctorsReq : TokenIdParam
    {
        [DataMember]
        public int type { get; set; }

        [DataMember]
        public int online { get; set; }

        [DataMember]
        public long storeId { get; set; }

        [DataMember]
        public int tcm { get; set; }

        [DataMember]
        public int platform { get; set; }

        [DataMember]
        public List<string> diagCodeList { get; set; }

        [DataMember]
        public List<long> titleIds { get; set; }

        [DataMember]
        public int version { get; set; }

        /// <summary>
        /// Sent as the string "0" unless the caller sets a hospital, unlike the long hospitalId in
        /// SaveCVideoBusiParam.
        /// </summary>
        [DataMember]
        public string hospitalId { get; set; } = "0";
    }
}
