namespace LORVETRO.Trade.YiBaoService.Entries
{
    using System.Runtime.Serialization;

    //    URL :/pres/getYibaoPresDrugs
    //请求方式：POST
    //    请求头：
    //    {
    //        token:xxx
    //}
    //请求体(JSON）：
    //    {
    //        "presId":1868819625292992512//电子处方id
    //}

    [DataContract]
    public class GetYibaoPresDrugsParam : TokenIdParam
    {
        /// <summary>
        /// 电子处方id
        /// </summary>
        [DataMember(Name = "presId")]
        public long presId { get; set; }
    }
}
