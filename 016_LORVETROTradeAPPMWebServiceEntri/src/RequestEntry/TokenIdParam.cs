/*
 * Base for requests that carry a token, filling TokenId from the request cache.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    [DataContract]
    public class TokenIdParam: IRequestEntry
    {
        [DataMember(Name = "tokenId")]
        public string TokenId { get; set; }

        public TokenIdParam()
        {
            // The token is read once when the object is built, so later cache changes don't reach
            // existing objects.
            this.TokenId = RequestCachData.Instance.tokenId;
        }
    }
}
