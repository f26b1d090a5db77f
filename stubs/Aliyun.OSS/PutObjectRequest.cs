// Stand-in (see OssClient.cs): puts one object from a stream.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class PutObjectRequest
    {
        public PutObjectRequest(string bucketName, string key, Stream content)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
        }

        public string BucketName { get; private set; }

        public string Key { get; private set; }

        public Stream Content { get; private set; }

        public ObjectMetadata Metadata { get; set; }

        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        internal EventHandler<StreamTransferProgressArgs> Progress
        {
            get { return StreamTransferProgress; }
        }
    }
}
