// Stand-in (see OssClient.cs): one unfinished multipart upload.
namespace Aliyun.OSS
{
    public class MultipartUpload
    {
        public string Key { get; internal set; }

        public string UploadId { get; internal set; }
    }
}
