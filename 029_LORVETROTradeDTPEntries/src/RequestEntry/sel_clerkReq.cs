/*
 * Request entry with no members, so it carries no data fields.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.RequestEntry
{
    [DataContract]
    public class sel_clerkReq : IRequestEntry
    { 
    }
}
