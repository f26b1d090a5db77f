/*
 * Builds the request for looking up one order. The order is identified by ybId and flowId, which
 * are fields PlaceOrderData also carries, and the request sends the appid and token credentials
 * and a sessionId along with them. It implements IRequestEntry and serializes each DataMember
 * under its own name.
 */
using System.Runtime.Serialization;
using LORVETRO.Trade.Interface;

namespace LORVETRO.Trade.MedicalInsurance.Entries
{
    [DataContract]
    public class QueryOrderParam : IRequestEntry
    {
        /// <summary>
        /// APPID唯一标识以获取相应的关联的门店列表
        /// </summary>
        [DataMember]
        public string appid
        { get; set; }

        /// <summary>
        /// 接口Token，与APPID配对使用，Token的取法，请查看具体的门店对应的《医保线上支付接口使用说明》
        /// </summary>
        [DataMember]
        public string token
        { get; set; }

        /// <summary>
        /// 必填：医保平台返回的医保id用来确认订单
        /// </summary>
        [DataMember]
        public string ybId
        { get; set; }
        
        /// <summary>
        /// 必填：流水号用来确认订单
        /// </summary>
        [DataMember]
        public string flowId
        { get; set; }

        [DataMember]
        public string sessionId { get; set; }
    }
}
