// Stand-in (see OssClient.cs): the address of the object a multipart upload made.
namespace Aliyun.OSS
{
    public class CompleteMultipartUploadResult
    {
        public string Location { get; internal set; }
    }
}
