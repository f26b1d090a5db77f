/*
 * Request pairing a delivery Region with a list of Product items, each naming a goods id, option
 * id and quantity; Region is also reused by addOrderReq.
 */
using LORVETRO.Trade.Interface;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVETRO.Trade.DTP.Entries.RequestEntry
{
    [DataContract]
    public class pre_sel_clerkReq : IRequestEntry
    {
        [DataMember]
        public Region region { set; get; }
        [DataMember]
        public List<Product> productList { set; get; }
    }

    /// <summary>
    /// Address split into province, city and county plus a free-text address; every part is a
    /// string and null when unset.
    /// </summary>
    [DataContract]
    public class Region
    {
        [DataMember]
        public string province { set; get; }
        [DataMember]
        public string city { set; get; }
        [DataMember]
        public string county { set; get; }
        [DataMember]
        public string address { set; get; }
    }
    /// <summary>
    /// Item reference with integer goodsId and optionId, unlike the string ids of model in
    /// addOrderReq.
    /// </summary>
    [DataContract]
    public class Product
    {
        [DataMember]
        public int goodsId { set; get; }
        [DataMember]
        public int optionId { set; get; }
        [DataMember]
        public int goodsNum { set; get; }
    }

}
