/*
 * Response to identity-card recognition, returning the recognized name and ID number as strings.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——获取身份证识别结果
    [DataContract]
    public class GetIdCardScanResultData
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string idNo { get; set; }
    }
}
