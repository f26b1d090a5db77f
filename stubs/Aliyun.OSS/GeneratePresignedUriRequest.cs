// Stand-in (see OssClient.cs): asks for a signed address of one object for one method.
using System;

namespace Aliyun.OSS
{
    public class GeneratePresignedUriRequest
    {
        public GeneratePresignedUriRequest(string bucketName, string key, SignHttpMethod method)
        {
            BucketName = bucketName;
            Key = key;
            Method = method;
            Expiration = DateTime.Now.AddMinutes(15);
        }

        public string BucketName { get; private set; }

        public string Key { get; private set; }

        public SignHttpMethod Method { get; private set; }

        public DateTime Expiration { get; set; }
    }
}
