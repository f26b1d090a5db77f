// Stand-in (see OssClient.cs): starts a multipart upload of one object.
namespace Aliyun.OSS
{
    public class InitiateMultipartUploadRequest
    {
        public InitiateMultipartUploadRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }

        public string BucketName { get; private set; }

        public string Key { get; private set; }
    }
}
