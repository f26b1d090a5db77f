// Stand-in (see OssClient.cs): asks for an address of one object, valid until Expiration.
using System;

namespace Aliyun.OSS
{
    public class GeneratePresignedUriRequest
    {
        public GeneratePresignedUriRequest(string bucketName, string key, SignHttpMethod method)
        {
            BucketName = bucketName;
            Key = key;
            Expiration = DateTime.Now.AddMinutes(15);
        }

        public string BucketName { get; private set; }

        public string Key { get; private set; }

        public DateTime Expiration { get; set; }
    }
}
