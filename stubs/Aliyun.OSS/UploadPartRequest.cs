// Stand-in (see OssClient.cs): uploads PartSize bytes of InputStream, from where it stands, as
// part PartNumber of a multipart upload.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class UploadPartRequest
    {
        public UploadPartRequest(string bucketName, string key, string uploadId)
        {
            BucketName = bucketName;
            Key = key;
            UploadId = uploadId;
        }

        public string BucketName { get; private set; }

        public string Key { get; private set; }

        public string UploadId { get; private set; }

        public Stream InputStream { get; set; }

        public long? PartSize { get; set; }

        public int? PartNumber { get; set; }

        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        internal EventHandler<StreamTransferProgressArgs> Progress
        {
            get { return StreamTransferProgress; }
        }
    }
}
