// Stand-in (see OssClient.cs): one uploaded part of a multipart upload.
namespace Aliyun.OSS
{
    public class Part
    {
        public int PartNumber { get; internal set; }

        public string ETag { get; internal set; }
    }
}
