/*
 * Exercises the trade layer's HTTP and WebSocket clients against local servers: ExcTrade through
 * the TradeManager that ProgramEntry.Point configures, the shared-token retry of ERP and
 * compliance calls, the signed Hunan insurance call, and HttpWebRevImp's push channel. The static
 * constructor fills RequestCachData before any test runs, and those values turn up in request
 * bodies and in the WebSocket query. Each test reads server.Requests after its calls to check
 * method, path, headers and body.
 */
using System;
using System.Linq;
using System.Threading;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries;
using LORVETRO.Trade.Compliance.Entries;
using LORVETRO.Trade.ComplianceImp;
using LORVETRO.Trade.ERP.Entries.RequestEntry;
using LORVETRO.Trade.ERP.Entries.ResponeEntry;
using LORVETRO.Trade.FTHuNanMIService.Entries;
using LORVETRO.Trade.FTHuNanMIService.Entries.ResponseEntry;
using LORVETRO.Trade.FTHuNanMIServiceImp;
using LORVETRO.Trade.GetRemoteServerTime.Entries.ResponeEntry;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.ReciveSerImp;
using Newtonsoft.Json.Linq;
using Tests.TestSupport;
using WebSocketSharp;
using WebSocketSharp.Server;
using Xunit;
using APPMResult = LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<int>;

namespace Tests
{
    public class TradeTests
    {
        static TradeTests()
        {
            // storeID 12 is later seen as storeId 12 in the ERP body and in the WebSocket query;
            // tokenId tk appears in the APPM body.
            RequestCachData.Instance.storeID = "12";
            RequestCachData.Instance.tokenId = "tk";
            RequestCachData.Instance.MacId = "00-11-22-33-44-55";
        }

        [Fact]
        public void PostAndGetCommandsReturnTheParsedEntry_UnknownServiceOrNoAddressGiveMinusOne()
        {
            // Only /timeCalibration gets the timestamp; every other path gets the APPM result with
            // result 1.
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(r.Path == "/timeCalibration"
                ? "{\"timeStamp\":1700000000}" : "{\"resultCode\":0,\"msg\":\"ok\",\"result\":1}")))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                var t = ProgramEntry.Point("GetRemoteServerTimeService", server.Url);

                var post = new APPMResult();
                // Sent as a POST whose JSON body carries the parameter fields plus tokenId;
                // ExcTrade returns 0 and fills post from the reply.
                Assert.Equal(0, t.ExcTrade("APPMWebService", "getSignatureStatus", new GetSignatureStatusParam { businessId = 7 }, ref post));
                Assert.Equal(1, post.result);
                var time = new GetRemoteServerTimeRsp();
                // A null parameter is accepted for this GET service.
                Assert.Equal(0, t.ExcTrade("GetRemoteServerTimeService", "timeCalibration", null, ref time));
                Assert.Equal(1700000000, time.timeStamp);

                var reqs = server.Requests.ToArray();
                Assert.Equal("POST", reqs[0].Method);
                Assert.Equal("/getSignatureStatus", reqs[0].Path);
                Assert.Equal(7, (long)JObject.Parse(reqs[0].Text)["businessId"]);
                Assert.Equal("tk", (string)JObject.Parse(reqs[0].Text)["tokenId"]);
                Assert.Equal("GET", reqs[1].Method);

                var none = new APPMResult();
                // An unknown service name and a service that was never given an address both
                // return -1 without sending anything, which the count of 2 below confirms.
                Assert.Equal(-1, t.ExcTrade("NoSuchService", "getSignatureStatus", new GetSignatureStatusParam(), ref none));
                Assert.Equal(-1, t.ExcTrade("DrugSelectionService", "searchSaleDrugByApprNumber", new GetSignatureStatusParam(), ref none));
                Assert.Equal(2, server.Requests.Count);
            }
        }

        [Fact]
        public void ErpAndComplianceCallsSendTheSharedTokenAndRetryOnceWithANewOne()
        {
            // Separate counters make only the first ERP answer and the first compliance answer
            // fail, so each call is retried exactly once.
            int tokens = 0, erp = 0, cpl = 0;
            using (var server = new LocalHttpServer(r =>
            {
                if (r.Path == "/getInsideToken")
                    return LocalHttpServer.Reply.Json("{\"returnCode\":{\"key\":\"C00010000\"},\"data\":{\"token\":\"T" + (++tokens) + "\"}}");
                if (r.Path == "/getMonthlyBill")
                    return LocalHttpServer.Reply.Json(++erp == 1 ? "{\"returnCode\":1}" : "{\"returnCode\":0,\"data\":{\"oweAmount\":\"5\"}}");
                return LocalHttpServer.Reply.Json(++cpl == 1 ? "{\"returnCode\":{\"key\":\"C00030001\"}}" : "{\"returnCode\":{\"key\":\"C00010000\"},\"data\":\"sent\"}");
            }))
            {
                ITradeInterface trade = null;
                // Clearing the shared token makes the first ERP call fetch T1 before anything
                // else.
                ComplianceTradeConstData.tokenValue = null;
                foreach (var s in new[] { "ComplianceGetTokenService", "ERPService", "ComplianceService" })
                    trade = ProgramEntry.Point(s, server.Url);

                var bill = new ERPResult<ERPMonthlyBillRSP>();
                Assert.Equal(0, trade.ExcTrade("ERPService", "getMonthlyBill", new ERPRequestBase(), ref bill));
                Assert.Equal("5", bill.data.oweAmount);
                var sms = new LORVETRO.Trade.Compliance.Entries.Result<string>();
                Assert.Equal(0, trade.ExcTrade("ComplianceService", "pcSendMsg", new CplSendMsgReq { phone = "1" }, ref sms));
                Assert.Equal("sent", sms.data);

                var reqs = server.Requests.ToArray();
                // Trace: token T1, the bill fails with returnCode 1, token T2, the bill succeeds;
                // the compliance call reuses T2, fails on its key, fetches T3 and then succeeds.
                Assert.Equal(new[] { "/getInsideToken", "/getMonthlyBill", "/getInsideToken", "/getMonthlyBill",
                    "/pcSendMsg", "/getInsideToken", "/pcSendMsg" }, reqs.Select(r => r.Path));
                var bodies = reqs.Select(r => JObject.Parse(r.Text)).ToArray();
                Assert.False(string.IsNullOrEmpty((string)bodies[0]["sign"]));
                // Indexes 1, 3, 4 and 6 are the two bill requests and the two pcSendMsg requests,
                // each checked for the token it was sent with.
                Assert.Equal(new[] { "T1", "T2", "T2", "T3" },
                    new[] { 1, 3, 4, 6 }.Select(i => (string)bodies[i]["token"]));
                Assert.Equal(12, (int)bodies[1]["storeId"]);
            }
        }

        [Fact]
        public void HunanInsuranceSignedCallSendsHeadersAndParsesInquiryStatus()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json("{\"code\":0,\"msg\":\"\",\"data\":{\"reason\":\"\",\"inquiryStatus\":1}}")))
            {
                // baseUrl is a static field, so the listener address is set on it directly instead
                // of through ProgramEntry.
                FTHuNanMIHttpWebService.baseUrl = server.Url;
                var result = new LORVETRO.Trade.FTHuNanMIService.Entries.ResponseEntry.Result<InquiryStatus>();
                var headers = new System.Collections.Generic.Dictionary<string, string> { { "appid", "A" }, { "sign", "S" } };
                // The entries of the headers dictionary go out as HTTP headers, which the sign
                // check below confirms.
                FTHuNanMIHttpWebService.Instance.Call("GetInquiryStatus", new GetInquiryStatusParam { inquiryOrderId = "Q1" }, ref result, headers);

                Assert.Equal(1, result.data.inquiryStatus);
                LocalHttpServer.Request req = server.Requests.Single();
                Assert.Equal("/GetInquiryStatus", req.Path);
                Assert.Equal("S", req.Headers["sign"]);
                Assert.Equal("Q1", (string)JObject.Parse(req.Text)["inquiryOrderId"]);
            }
        }

        /// <summary>
        /// WebSocketSharp creates a new behaviour object for each session, so what the test checks
        /// is kept in static fields.
        /// </summary>
        private class Push : WebSocketBehavior
        {
            public static string StoreId;
            public static readonly ManualResetEventSlim Closed = new ManualResetEventSlim();
            /// <summary>
            /// Sends as soon as the session opens, so the client's callback fires right after it
            /// connects.
            /// </summary>
            protected override void OnOpen() { StoreId = Context.QueryString["storeId"]; Send("paid"); }
            protected override void OnClose(CloseEventArgs e) { Closed.Set(); }
        }

        [Fact]
        public void WebSocketHandsAPushedMessageToTheCallbackAndCloseStopsIt()
        {
            // Picks a free loopback port the same way LocalHttpServer does.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new WebSocketServer(System.Net.IPAddress.Loopback, port, false);
            server.AddWebSocketService<Push>("/ws");
            server.Start();
            try
            {
                string got = null;
                var received = new ManualResetEventSlim();
                HttpWebRevImp.Instance.SetServerUrl("ws://127.0.0.1:" + port + "/");
                // The callback runs off the test thread, so the test waits on received before it
                // reads got.
                HttpWebRevImp.Instance.ConnectWs((s, e) => { got = e.Data; received.Set(); });
                Assert.True(received.Wait(5000));
                Assert.Equal("paid", got);
                Assert.Equal("12", Push.StoreId);

                // Close ends the session from the client side, and the server sees that as
                // OnClose.
                HttpWebRevImp.Instance.Close();
                Assert.True(Push.Closed.Wait(5000));
            }
            finally
            {
                // Stopped in finally so the port is freed even when an assertion fails.
                server.Stop();
            }
        }
    }
}
