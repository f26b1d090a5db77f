/*
 * Response to choosing a video assistant: the service returns the account, name and video URL.
 */
using System.Runtime.Serialization;
namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——选中视频精灵返回内容
    [DataContract]
    public class ChooseCVideoDoctorData
    {
        [DataMember]
        public string account { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string videoUrl { get; set; }

        /// <summary>
        /// IgnoreDataMember excludes this from serialization, so it only holds a path set in code,
        /// never one received.
        /// </summary>
        [IgnoreDataMember]
        public string filePath { get; set; }
    }
}
