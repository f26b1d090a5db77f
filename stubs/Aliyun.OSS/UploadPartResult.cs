// Stand-in (see OssClient.cs): the ETag of an uploaded part.
namespace Aliyun.OSS
{
    public class UploadPartResult
    {
        public int PartNumber { get; internal set; }

        public string ETag { get; internal set; }

        public PartETag PartETag
        {
            get { return new PartETag(PartNumber, ETag); }
        }
    }
}
