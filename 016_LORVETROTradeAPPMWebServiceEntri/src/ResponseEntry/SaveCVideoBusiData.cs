/*
 * Response after saving prescription storage data, returning a busiId and a code.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——保存处方存储信息
    [DataContract]
    public class SaveCVideoBusiData
    {
        [DataMember]
        public long busiId { get; set; }

        [DataMember]
        public string code { get; set; }
    }
}
