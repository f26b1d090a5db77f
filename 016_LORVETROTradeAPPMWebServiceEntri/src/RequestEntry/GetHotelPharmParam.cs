using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.RequestEntry
{
    /// <summary>
    /// 医药顾问订单详情，(获取酒店药师信息　)
    /// 播药精灵服务端接口
    /// </summary>
    [DataContract]
    public class GetHotelPharmParam : TokenIdParam
    {
        #region	生成约束：

        /// <summary>
        /// 业务流水号
        /// </summary>
        [DataMember(Name = "businessId")]
        public long BusinessId { get; set; }

        /// <summary>
        /// 门店邀请码（除个别情况，门店邀请码可以为空），4位。
        /// </summary>
        [DataMember]
        public string code { get; set; }
        #endregion
    }
}
