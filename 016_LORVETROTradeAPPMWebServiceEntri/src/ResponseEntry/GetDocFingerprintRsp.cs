/*
 * Response telling whether a doctor has a fingerprint on record: the account, plus finger and
 * fingerno as sent by the service.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——判断医生是否存在指纹
    [DataContract]
    public class GetDocFingerprintRsp
    {
        [DataMember]
        public string account;
        [DataMember]
        public int finger;
        [DataMember]
        public string fingerno;
    }
}
