using System.Linq;
using DradaRio;
using DradaRio.Service;
using DradaRio.Store;
using DradaRio.SysPara;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using Newtonsoft.Json.Linq;
using SyreTia.DataDefine.Entity.Diagnosis;
using SyreTia.DataDefine.Entity.Drug;
using SyreTia.Utility;
using Tests.TestSupport;
using Xunit;
using YiBaoResult = LORVETRO.Trade.YiBaoService.Entries.Result<object>;
using YiBaoShowWaitPresCommonParam = LORVETRO.Trade.YiBaoService.Entries.YiBaoShowWaitPresCommonParam;

namespace Tests
{
    /// <summary>
    /// The pre-consult gates of 005 (WPF steps) decide their branch from these calls and switches.
    /// </summary>
    public class VirtualStepGateTests
    {
        private static string Config(int identity, int userValidate) =>
            "{\"resultCode\":\"0\",\"result\":[{\"key\":\"kDisableIdentity\",\"value\":" + identity + "},"
            + "{\"key\":\"KUserValidate\",\"value\":" + userValidate + "}]}";

        // ConsultPrevUserNote: a real-name store (kDisableIdentity 1 or 3) → 用户协议3; UserValidate: skipped unless 1.
        // (ComplianceVerifyStart's IsNewUserLoginMode is left out: ParasConditionContainer builds the home menu once, at
        // its first use, so touching it here would fix the menu for the home-menu test.)
        [Fact]
        public void PreConsultGatesFollowTheServerFunctionConfig()
        {
            string answer = Config(3, 1);
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(answer)))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                try
                {
                    Assert.Equal(0, APPMWebService.Instance.LoadFunctionConfigFromServer());
                    Assert.True(StoreInfoDmn.Instance.IsRealNameRegister());
                    Assert.Equal(1, SystemParasContainer.Instance["KUserValidate"]);

                    answer = Config(2, 0);
                    Assert.Equal(0, APPMWebService.Instance.LoadFunctionConfigFromServer());
                    Assert.False(StoreInfoDmn.Instance.IsRealNameRegister());
                    Assert.NotEqual(1, SystemParasContainer.Instance["KUserValidate"]);
                }
                finally
                {
                    SystemParasContainer.Instance.AddSysPara("kDisableIdentity", 0);
                    SystemParasContainer.Instance.AddSysPara("KUserValidate", 0);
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
                var req = server.Requests.Last(r => r.Path == "/getYibaoStorePay");
                Assert.Equal(12, (long)JObject.Parse(req.Text)["storeId"]);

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

        // HunanYBFlowEndStep: the waiting prescription is deleted by its id; a server error code is not success.
        [Fact]
        public void HunanSubFlowEndDeletesTheWaitingPrescription()
        {
            int code = 0;
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json("{\"resultCode\":" + code + "}")))
            {
                ProgramEntry.Point("YiBaoService", server.Url);
                var result = new YiBaoResult();

                Assert.Equal(0, YiBaoService.Instance.CallService<object>("YiBaoDeleteWaitPres",
                    new YiBaoShowWaitPresCommonParam { id = 1867270118175555584 }, ref result));
                code = 4;
                Assert.Equal(4, YiBaoService.Instance.CallService<object>("YiBaoDeleteWaitPres",
                    new YiBaoShowWaitPresCommonParam { id = 1 }, ref result));

                Assert.Equal("/YiBaoDeleteWaitPres", server.Requests[0].Path);
                Assert.Equal(1867270118175555584, (long)JObject.Parse(server.Requests[0].Text)["id"]);
            }
        }
    
        // ScanQrcodeWait, ordinary quick prescription: the scanned drugs and departments go to getDoctorAndPharmList as the
        // step sends them, and the doctors, consult type and departments come back.
        [Fact]
        public void QuickPrescriptionScanAsksForDoctorsWithTheScannedDrugs()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json("{\"resultCode\":0,\"msg\":\"ok\",\"result\":{\"consultType\":3,"
                + "\"isCover\":1,\"dpmtIds\":[7],\"doctorList\":[{\"account\":\"d1\"},{\"account\":\"d2\"}]}}")))
            {
                var trade = ProgramEntry.Point("APPMWebService", server.Url);
                var scan = JsonDeal.JsonToObject<WeChatCallBackData<QuickPrescriptionData<QuickPrescriptionDrug>>>(
                    "{\"type\":0,\"code\":0,\"storeId\":\"12\",\"chainId\":\"3\",\"selectDpmtIds\":[7],"
                    + "\"data\":{\"drugList\":[{\"id\":\"55\",\"commonName\":\"阿莫西林\",\"count\":\"2\"}]}}");
                var req = new GetDoctorAndPharmListParam<QuickPrescriptionDrug, WxDiagData>
                {
                    dpmtIds = scan.selectDpmtIds, storeId = scan.storeId, chainId = scan.chainId, region = scan.region,
                    data = new GetDoctorAndPharmListParamData<QuickPrescriptionDrug, WxDiagData> { drugList = scan.data?.drugList, wxDiags = scan.data?.wxDiags }
                };
                var rsp = new Result<GetDoctorAndPharmListData<QuickPrescriptionDrug>>();

                Assert.Equal(0, trade.ExcTrade<GetDoctorAndPharmListParam<QuickPrescriptionDrug, WxDiagData>,
                    Result<GetDoctorAndPharmListData<QuickPrescriptionDrug>>>("APPMWebService", "getDoctorAndPharmList", req, ref rsp));

                Assert.Equal(0, rsp.resultCode);
                Assert.Equal(new[] { "d1", "d2" }, rsp.result.doctorList.Select(d => d.account));
                Assert.Equal(3, rsp.result.consultType);
                Assert.Equal(new long[] { 7 }, rsp.result.dpmtIds);
                var body = JObject.Parse(server.Requests.Single().Text);
                Assert.Equal("/getDoctorAndPharmList", server.Requests.Single().Path);
                Assert.Equal("12", (string)body["storeId"]);
                Assert.Equal("55", (string)body["data"]["drugList"][0]["id"]);
                Assert.Equal(7, (long)body["dpmtIds"][0]);
            }
        }
    }
}
