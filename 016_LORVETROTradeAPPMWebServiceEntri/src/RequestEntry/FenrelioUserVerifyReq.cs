/*
 * Request checking whether a phone number belongs to a member; tokenId and phone are public fields
 * that the caller sets.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    // 请求——判断是否会员
    [DataContract]
    public class FenrelioUserVerifyReq : CommonParam
    {
        [DataMember]
        public string tokenId;

        [DataMember]
        public string phone;
    }
}
