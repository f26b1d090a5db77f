/*
 * Response to a picture upload, returning the picture id as a string.
 */
using System.Runtime.Serialization;

namespace LORVETRO.Trade.APPMWebService.Entries.ResponseEntry
{
    // 响应——上传图片
    [DataContract]
    public class UploadPicRes
    {
        [DataMember]
        public string picId { get; set; }
    }
}
