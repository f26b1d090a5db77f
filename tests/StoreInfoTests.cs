using System;
using DradaRio.Store;
using Tests.TestSupport;
using Xunit;

namespace Tests
{
    public class StoreInfoTests
    {
        [Fact]
        public void RemoteTimeRetriesUntilTheServerAnswers()
        {
            int calls = 0;
            using (var server = new LocalHttpServer(r => { if (++calls == 1) return new LocalHttpServer.Reply { Status = 500 }; return LocalHttpServer.Reply.Json("{\"timeStamp\":86400}"); }))
            {
                ProgramEntry.Point("GetRemoteServerTimeService", server.Url);
                DateTime dt = default(DateTime);

                Assert.True(StoreInfoDmn.Instance.GetRemoteTime(ref dt, 3));

                Assert.Equal(new DateTime(1970, 1, 2, 8, 0, 0), dt); // server seconds + 8 h
                Assert.Equal(2, calls);
                Assert.EndsWith("/timeCalibration", server.Requests[1].Path);
            }
        }
    }
}
