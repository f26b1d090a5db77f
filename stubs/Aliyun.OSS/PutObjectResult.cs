// Stand-in (see OssClient.cs): the answer to a put.
namespace Aliyun.OSS
{
    public class PutObjectResult
    {
        public string ETag { get; internal set; }
    }
}
