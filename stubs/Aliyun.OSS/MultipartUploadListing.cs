// Stand-in (see OssClient.cs): the unfinished multipart uploads of a bucket.
using System.Collections.Generic;

namespace Aliyun.OSS
{
    public class MultipartUploadListing
    {
        public IEnumerable<MultipartUpload> MultipartUploads { get; internal set; }
    }
}
