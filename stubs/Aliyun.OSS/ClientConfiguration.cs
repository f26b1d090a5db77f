// Stand-in (see OssClient.cs): the client settings OssSdk gives; only the custom epoch, the
// clock in seconds since 1970 that the real SDK signs requests with.
namespace Aliyun.OSS.Common
{
    public class ClientConfiguration
    {
        public long CustomEpochTicks { get; private set; }

        public void SetCustomEpochTicks(long epochTicks)
        {
            CustomEpochTicks = epochTicks;
        }
    }
}
