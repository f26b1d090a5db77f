// Stand-in (see OssClient.cs): an object's metadata; OssSdk sets only the content type.
namespace Aliyun.OSS
{
    public class ObjectMetadata
    {
        public string ContentType { get; set; }
    }
}
