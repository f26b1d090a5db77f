using System.Linq;
using DradaRio;
using DradaRio.Service;
using DradaRio.Store;
using DradaRio.SysPara;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using Newtonsoft.Json.Linq;
using Tests.TestSupport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The pre-consult gates of 005 (WPF steps) decide their branch from these calls and switches.
    /// </summary>
    public class VirtualStepGateTests
    {
        private static string Config(int identity) =>
            "{\"resultCode\":\"0\",\"result\":[{\"key\":\"kDisableIdentity\",\"value\":" + identity + "}]}";

        // ConsultPrevUserNote: a real-name store (kDisableIdentity 1 or 3) → 用户协议3.
        // (ComplianceVerifyStart's IsNewUserLoginMode is left out: ParasConditionContainer builds the home menu once, at
        // its first use, so touching it here would fix the menu for the home-menu test.)
        [Fact]
        public void RealNameGateFollowsTheServerFunctionConfig()
        {
            string answer = Config(3);
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(answer)))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                try
                {
                    Assert.Equal(0, APPMWebService.Instance.LoadFunctionConfigFromServer());
                    Assert.True(StoreInfoDmn.Instance.IsRealNameRegister());

                    answer = Config(2);
                    Assert.Equal(0, APPMWebService.Instance.LoadFunctionConfigFromServer());
                    Assert.False(StoreInfoDmn.Instance.IsRealNameRegister());
                }
                finally
                {
                    SystemParasContainer.Instance.AddSysPara("kDisableIdentity", 0);
                }
            }
        }

        // CheckFeeAndUsage, insurance fee control (ControlCostType 2): the store pay comes from the ERP; a failed call is null.
        [Fact]
        public void InsuranceFeeCheckTakesTheStorePayFromTheErpAndAFailedCallIsNull()
        {
            bool fail = false;
            using (var server = new LocalHttpServer(r =>
                r.Path == "/getInsideToken" ? LocalHttpServer.Reply.Json("{\"returnCode\":{\"key\":\"C00010000\"},\"data\":{\"token\":\"T\"}}")
                : fail ? new LocalHttpServer.Reply { Status = 500 }
                : LocalHttpServer.Reply.Json("{\"returnCode\":-2,\"msg\":\"余额不足\"}")))
            {
                RequestCachData.Instance.storeID = "12";
                ProgramEntry.Point("ComplianceGetTokenService", server.Url);
                ProgramEntry.Point("ERPService", server.Url);

                var pay = ErpService.Instance.getYibaoStorePay();

                Assert.Equal(-2, pay.returnCode);
                Assert.Equal("余额不足", pay.msg);

                fail = true;
                Assert.Null(ErpService.Instance.getYibaoStorePay());
            }
        }

        // CheckIsCanPsychiatry: the store's psychiatry flag (1 = open) decides next or back.
        [Fact]
        public void PsychiatryGateReadsTheStoresFlag()
        {
            int flag = 1;
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":{\"psychiatry\":" + flag + "}}")))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                var store = new DrugStore();

                Assert.Equal(0, APPMWebService.Instance.GetStoreInfoByStoreId("12", ref store));
                Assert.True(StoreInfoDmn.Instance.IsOpenPsychiatry(store.psychiatry));
                flag = 0;
                Assert.Equal(0, APPMWebService.Instance.GetStoreInfoByStoreId("12", ref store));
                Assert.False(StoreInfoDmn.Instance.IsOpenPsychiatry(store.psychiatry));

                Assert.Equal(-103, APPMWebService.Instance.GetStoreInfoByStoreId("x", ref store));
                Assert.Equal(new[] { "/getStoreInfoByStoreId", "/getStoreInfoByStoreId" }, server.Requests.Select(r => r.Path));
                Assert.Equal(12, (long)JObject.Parse(server.Requests[0].Text)["storeId"]);
            }
        }
    }
}
