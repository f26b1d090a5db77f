// Stand-in (see OssClient.cs): lists the parts a multipart upload has so far.
namespace Aliyun.OSS
{
    public class ListPartsRequest
    {
        public ListPartsRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }

        public string BucketName { get; private set; }

        public string Key { get; private set; }

        public string UploadId { get; private set; }
    }
}
