/*
 * Request base: its constructor reads RequestCachData.Instance.tokenId, so a token cached after
 * construction is not picked up.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.YiBaoService.Entries
{
    [DataContract]
    public class TokenIdParam : IRequestEntry
    {
        [DataMember(Name = "tokenId")]
        public string TokenId { get; set; }

        public TokenIdParam()
        {
            TokenId = RequestCachData.Instance.tokenId;
        }
    }
}
