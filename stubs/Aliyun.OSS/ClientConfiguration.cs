// Stand-in (see OssClient.cs): the client settings OssSdk gives; only the custom epoch, the
// clock the real SDK signs requests with, which the local folder has no use for.
namespace Aliyun.OSS.Common
{
    public class ClientConfiguration
    {
        public void SetCustomEpochTicks(long epochTicks)
        {
        }
    }
}
