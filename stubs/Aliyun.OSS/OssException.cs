// Stand-in (see OssClient.cs): the error the service answers with.
using System;

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string errorCode, string message, string requestId, string hostId)
            : base(message)
        {
            ErrorCode = errorCode;
            RequestId = requestId;
            HostId = hostId;
        }

        public string ErrorCode { get; private set; }

        public string RequestId { get; private set; }

        public string HostId { get; private set; }
    }
}
