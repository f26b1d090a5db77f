/*
 * Response after saving a local pharmacist audit, giving an integer status and a reason text.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——保存本地药师审核
    [DataContract]
    public class SavaLocalPharmAuditData
    {
        [DataMember]
        public int status { get; set; }

        [DataMember]
        public string reason { get; set; }
    }
}
