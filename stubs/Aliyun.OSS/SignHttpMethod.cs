// Stand-in (see OssClient.cs): the HTTP method a presigned address is made for.
namespace Aliyun.OSS
{
    public enum SignHttpMethod
    {
        Put
    }
}
