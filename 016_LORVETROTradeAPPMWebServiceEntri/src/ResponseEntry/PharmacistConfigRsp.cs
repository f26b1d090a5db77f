/*
 * Pharmacist online configuration: integer start and end hours, and a status that starts at -1 so
 * an unset value differs from 0.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——获取药师在线配置
    [DataContract]
    public class PharmacistConfigRsp
    {
        [DataMember]
        public int startHour{ get; set;}
        [DataMember]
        public int endHour{ get; set;}

        [DataMember]
        public int status { get; set; } = -1;
    }
}
