// Stand-in (see OssClient.cs): the parts of a multipart upload; OssSdk reads only the marker,
// the highest part number listed.
namespace Aliyun.OSS
{
    public class PartListing
    {
        public int NextPartNumberMarker { get; internal set; }
    }
}
