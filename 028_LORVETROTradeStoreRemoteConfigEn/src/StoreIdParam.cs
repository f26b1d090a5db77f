/*
 * Request entry carrying one serialized integer, storeId, through its data contract.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.StoreRemoteConfig.Entries
{
    [DataContract]
    public class StoreIdParam : IRequestEntry
    {
        /// <summary>
        /// If never set, it keeps the int default and serializes as zero.
        /// </summary>
        [DataMember]
        public int storeId { get; set; }
    }
}
