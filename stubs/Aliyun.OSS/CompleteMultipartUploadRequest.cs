// Stand-in (see OssClient.cs): joins the listed parts, in list order, into the object.
using System.Collections.Generic;

namespace Aliyun.OSS
{
    public class CompleteMultipartUploadRequest
    {
        public CompleteMultipartUploadRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
            PartETags = new List<PartETag>();
        }

        public string BucketName { get; private set; }

        public string Key { get; private set; }

        public string UploadId { get; private set; }

        public IList<PartETag> PartETags { get; private set; }
    }
}
