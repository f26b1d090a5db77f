/*
 * Request entry carrying only a dispatchno string; it does not derive from RequestBase, so it
 * sends no token.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.RequestEntry
{
    [DataContract]
    public class yyk_dispatchTrachReq : IRequestEntry
    {
        [DataMember]
        public string dispatchno { set; get; }

    }
}
