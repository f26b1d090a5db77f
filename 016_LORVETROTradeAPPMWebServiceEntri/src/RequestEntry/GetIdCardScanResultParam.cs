/*
 * Request sending an identity-card image, encoded as a Base64 string, with a type code for
 * recognition.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    // 请求——获取身份证识别结果
    [DataContract]
    public class GetIdCardScanResultParam : TokenIdParam
    {
        [DataMember]
        public string imageBase64{ get; set;}

        [DataMember]
        public int type{ get; set;}
    }
}
