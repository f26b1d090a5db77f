/*
 * Drives StoreInfoDmn, a shared singleton, against LocalHttpServer listeners: ProgramEntry.Point
 * aims each named trade service at the listener before the call, and the handler picks each answer
 * by request path and by how many calls came before. Each test sets the store id and any token
 * state it relies on again, because StoreInfoDmn.Instance and the trade settings outlive the test.
 */
using System;
using LORVETRO.Trade;
using LORVETRO.Trade.ComplianceImp;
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
            // The first request gets status 500 and every later one the timestamp, so with 3 tries
            // allowed the time arrives on the second try; 86400 seconds is exactly one day after
            // the epoch.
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

        [Fact]
        public void PackageFeeAndArrearsComeFromTheErp()
        {
            // Requests for any path other than the token or the monthly bill, which
            // GetStoreCostInfo makes, get the third answer, and its monthlyType 2 replaces the 1
            // that getMonthlyBill read.
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(
                r.Path == "/getInsideToken" ? "{\"returnCode\":{\"key\":\"C00010000\"},\"data\":{\"token\":\"T9\"}}"
                : r.Path == "/getMonthlyBill" ? "{\"returnCode\":0,\"data\":{\"monthlyType\":\"1\",\"oweAmount\":\" 12.5 \",\"oweUse\":\"1\",\"promptInfo\":\"欠费\"}}"
                : "{\"returnCode\":0,\"data\":{\"monthlyType\":\"2\",\"deviceState\":\"1\",\"oweDoctor\":\"2\"}}")))
            {
                RequestCachData.Instance.storeID = "12";
                // With no token, the first ERP call first asks /getInsideToken for one.
                ComplianceTradeConstData.tokenValue = null;
                ProgramEntry.Point("ComplianceGetTokenService", server.Url);
                ProgramEntry.Point("ERPService", server.Url);
                var store = StoreInfoDmn.Instance;

                Assert.True(store.getMonthlyBill());
                Assert.Equal(12.5, store.storeERPInfo.OweAmount);
                Assert.False(store.storeERPInfo.IsPayByMonth); // 1 = in arrears
                Assert.False(store.storeERPInfo.OweUse);
                Assert.Equal("欠费", store.storeERPInfo.PromptInfo);
                Assert.Equal(0, store.GetStoreCostInfo());
                Assert.True(store.isERPOnlyUseChainDoctor);
                Assert.Equal("2", store.storeERPInfo.MonthlyType);
            }
        }

        [Fact]
        public void ErpErrorCodeFailsTheBillAndCostUnlessTheStoreHasNoMonthlyType()
        {
            string type = "1";
            // The handler reads type when each request arrives, so changing it after the first
            // bill makes later ERP answers carry monthlyType -1 while error code 7 stays.
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(r.Path == "/getInsideToken"
                ? "{\"returnCode\":{\"key\":\"C00010000\"},\"data\":{\"token\":\"T\"}}"
                : "{\"returnCode\":7,\"data\":{\"monthlyType\":\"" + type + "\"}}")))
            {
                RequestCachData.Instance.storeID = "12";
                ProgramEntry.Point("ComplianceGetTokenService", server.Url);
                ProgramEntry.Point("ERPService", server.Url);
                var store = StoreInfoDmn.Instance;

                Assert.False(store.getMonthlyBill());
                Assert.True(store.storeERPInfo.IsGetMonthlyBillSuccess); // the call went through
                // Error code 7 with monthlyType 1 gives -3 here, against 0 in the successful case.
                Assert.Equal(-3, store.GetStoreCostInfo());
                type = "-1";
                Assert.True(store.getMonthlyBill());
                Assert.Equal("-1", store.storeERPInfo.MonthlyType);
            }
        }
    }
}
