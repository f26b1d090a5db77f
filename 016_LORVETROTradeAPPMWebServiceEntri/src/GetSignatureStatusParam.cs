/*
 * Request body for the signature verification status check; it adds a business id to whatever
 * TokenIdParam already carries.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries
{
    // 请求——获取指纹验证状态
    [DataContract]
    public class GetSignatureStatusParam : RequestEntry.TokenIdParam
    {
        [DataMember]
        public long businessId { get; set; }
    }
}
