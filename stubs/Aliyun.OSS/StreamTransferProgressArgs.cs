// Stand-in (see OssClient.cs): the progress of one request's upload, in bytes.
using System;

namespace Aliyun.OSS
{
    public class StreamTransferProgressArgs : EventArgs
    {
        public StreamTransferProgressArgs(long transferred, long total)
        {
            TransferredBytes = transferred;
            TotalBytes = total;
        }

        public long TransferredBytes { get; private set; }

        public long TotalBytes { get; private set; }
    }
}
