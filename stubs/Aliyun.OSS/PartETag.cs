// Stand-in (see OssClient.cs): a part number and the ETag the service gave the part.
namespace Aliyun.OSS
{
    public class PartETag
    {
        public PartETag(int partNumber, string eTag)
        {
            PartNumber = partNumber;
            ETag = eTag;
        }

        public int PartNumber { get; set; }

        public string ETag { get; set; }
    }
}
