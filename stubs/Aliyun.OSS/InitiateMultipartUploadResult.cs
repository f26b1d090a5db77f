// Stand-in (see OssClient.cs): the id of a started multipart upload.
namespace Aliyun.OSS
{
    public class InitiateMultipartUploadResult
    {
        public string UploadId { get; internal set; }
    }
}
