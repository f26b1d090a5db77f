// Stand-in (see OssClient.cs): lists the unfinished multipart uploads of a bucket.
namespace Aliyun.OSS
{
    public class ListMultipartUploadsRequest
    {
        public ListMultipartUploadsRequest(string bucketName)
        {
            BucketName = bucketName;
        }

        public string BucketName { get; private set; }
    }
}
