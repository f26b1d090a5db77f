/*
 * Data contract for one delivery option: its id, name and price, the shape pre_sel_clerkRsp
 * returns as its data. The three values line up with the dispathId, dispatchName and dispathPrice
 * fields of addOrderReq.
 */
using LORVETRO.Trade.Interface;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;
using System.Security;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class DeliveryMode
    {
        #region 配送方式
        /// <summary>
        /// 配送方式
        /// </summary>
        [DataMember]
        public string dispatchid { set; get; }
        /// <summary>
        /// 配送名称
        /// </summary>
        [DataMember]
        public string dispatchname { set; get; }
        /// <summary>
        /// 配送方式价格
        /// </summary>
        [DataMember]
        public double dispatchPrice { set; get; } 

        #endregion
    }
}
