/*
 * Alternative delivery-option shape used as the list elements of sel_clerkRsp: an integer id, a
 * name, a double firstprice and a lenglian string.
 */
using LORVETRO.Trade.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;
using System.Security;

namespace LORVETRO.Trade.DTP.Entries.ResponeEntry
{
    [DataContract]
    public class DeliveryMode2
    {
        #region 字段
        [DataMember]
        public int id { set; get; }
        [DataMember]
        public string dispatchname { set; get; }
        [DataMember]
        public double firstprice { set; get; }
        [DataMember]
        public string lenglian { set; get; }
        #endregion
    }
}
