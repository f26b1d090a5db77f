// Stand-in (see OssClient.cs): the parts of a multipart upload; OssSdk reads each part's number
// and ETag.
using System.Collections.Generic;

namespace Aliyun.OSS
{
    public class PartListing
    {
        public IEnumerable<Part> Parts { get; internal set; }
    }
}
