using System.Collections.Generic;
using System.Linq;
using DradaRio.Store;
using Fendavel.API.ConsultSDK;
using JalriNix.Common;
using JalriNix.Home;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.Compliance.Entries;
using LORVETRO.Trade.ComplianceImp;
using LORVETRO.Trade.ThirdPartyPrescription.Entries;
using LORVETRO.Trade.YiBaoService.Entries;
using Newtonsoft.Json.Linq;
using Tests.TestSupport;
using Xunit;
using APPMResult = LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<string>;
using TokenIdParam = LORVETRO.Trade.APPMWebService.Entries.RequestEntry.TokenIdParam;

namespace Tests
{
    /// <summary>
    /// The server calls of 025's consultation screens (issue 13), made as the screens make them. The screens
    /// themselves are WPF; what they hand to the trade service or to the non-WPF helpers runs here.
    /// </summary>
    public class ConsultScreenJobTests
    {
        static ConsultScreenJobTests()
        {
            RequestCachData.Instance.storeID = "12";
            RequestCachData.Instance.tokenId = "tk";
        }

        private static JObject Body(LocalHttpServer.Request r) => JObject.Parse(r.Text);

        // SpecialSelectDoctorControl / ConsultDoctorControl: the mental-health department id.
        [Fact]
        public void MentalHealthDepartmentIdComesThroughTheWebServiceTag_AnErrorCodeComesBack()
        {
            int calls = 0;
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(++calls == 1
                ? "{\"resultCode\":0,\"result\":\"31\"}" : "{\"resultCode\":7,\"msg\":\"no\"}")))
            {
                var trade = ProgramEntry.Point(ConstString.WebServiceTagName, server.Url);
                var rsp = new APPMResult();
                Assert.Equal(0, trade.ExcTrade(ConstString.WebServiceTagName, "getPsychiatryId", new TokenIdParam(), ref rsp));
                Assert.Equal(0, rsp.resultCode);
                Assert.Equal("31", rsp.result);

                var failed = new APPMResult();
                trade.ExcTrade(ConstString.WebServiceTagName, "getPsychiatryId", new TokenIdParam(), ref failed);
                Assert.Equal(7, failed.resultCode);

                Assert.Equal("/getPsychiatryId", server.Requests[0].Path);
                Assert.Equal("tk", (string)Body(server.Requests[0])["tokenId"]);
            }
        }

        // RecipeCheckPageVM: the pharmacists of the chain and of the online service, free ones first.
        [Fact]
        public void PharmacistsComeFreeBeforeBusy_TheCodeSaysWhichSourceAnswered()
        {
            bool chainFails = false;
            int endHour = 24;
            using (var server = new LocalHttpServer(r =>
            {
                switch (r.Path)
                {
                    case "/timeCalibration": return LocalHttpServer.Reply.Json("{\"timeStamp\":1700000000}");
                    case "/GetPharmacistConfig": return LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":[{\"status\":1,\"startHour\":0,\"endHour\":" + endHour + "}]}");
                    case "/GetWWZPharmacistStatus": return LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":[{\"account\":\"w1\",\"status\":1},{\"account\":\"w2\",\"status\":0}]}");
                    default:
                        return chainFails ? new LocalHttpServer.Reply { Status = 500 }
                            : LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":[{\"account\":\"c1\",\"status\":0},{\"account\":\"c2\",\"status\":1},{\"account\":\"c3\",\"status\":2}]}");
                }
            }))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                ProgramEntry.Point("GetRemoteServerTimeService", server.Url);
                var ph = OnLinePharmacist.Instance;

                StoreInfoDmn.Instance.IsGetChainPharmacistConfig = false;
                Assert.Equal(0, ph.GetChainAndWWZPharmacistStatus(null));
                Assert.Equal(new[] { "w2", "c1", "w1", "c2" }, ph.AllPharmacistStatus.Select(p => p.account));
                var wwz = server.Requests.First(r => r.Path == "/GetWWZPharmacistStatus");
                Assert.Null((int?)Body(wwz)["zycf"]);
                Assert.Equal(0, (int)Body(server.Requests.Last())["type"]);

                chainFails = true;
                Assert.Equal(1, ph.GetChainAndWWZPharmacistStatus(1));
                Assert.Equal(new[] { "w2", "w1" }, ph.AllPharmacistStatus.Select(p => p.account));

                // outside the configured hours only the chain's pharmacists are asked for
                chainFails = false;
                endHour = 0;
                StoreInfoDmn.Instance.IsGetChainPharmacistConfig = false;
                int wwzCalls = server.Requests.Count(r => r.Path == "/GetWWZPharmacistStatus");
                Assert.Equal(2, ph.GetChainAndWWZPharmacistStatus(null));
                Assert.Equal(wwzCalls, server.Requests.Count(r => r.Path == "/GetWWZPharmacistStatus"));
                Assert.Equal(new[] { "c1", "c2" }, ph.AllPharmacistStatus.Select(p => p.account));
            }
        }

        // CardRecognitionCtrl: the captured card goes to getIdCardScanResult; only a name and a number count.
        [Fact]
        public void ScannedCardGivesNameAndNumber_AMissingNameOrAnErrorGivesNothing()
        {
            var replies = new Queue<string>(new[]
            {
                "{\"resultCode\":0,\"result\":{\"name\":\"张三\",\"idNo\":\"110101199003077777\"}}",
                "{\"resultCode\":0,\"result\":{\"name\":\"\",\"idNo\":\"110101199003077777\"}}",
                "{\"resultCode\":9,\"msg\":\"识别失败\"}"
            });
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(replies.Dequeue())))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                var vm = new CardRecognitionViewModel();

                var card = vm.GetIdCardInfoAndPrompt("QUJD", 2);
                Assert.Equal("张三", card.name);
                Assert.Equal("110101199003077777", card.idNo);
                Assert.Null(vm.GetIdCardInfoAndPrompt("QUJD", 1));
                Assert.Null(vm.GetIdCardInfoAndPrompt("QUJD", 1));

                var first = server.Requests[0];
                Assert.Equal("/getIdCardScanResult", first.Path);
                Assert.Equal("QUJD", (string)Body(first)["imageBase64"]);
                Assert.Equal(2, (int)Body(first)["type"]);
            }
        }

        // UploadPictureControlVM: for an insurance consultation the picture addresses are saved with the prescription.
        [Fact]
        public void InsurancePictureAddressesAreSavedWithThePrescription()
        {
            int calls = 0;
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(++calls == 1 ? "{\"resultCode\":0}" : "{\"resultCode\":3}")))
            {
                var trade = ProgramEntry.Point("YiBaoService", server.Url);
                var param = new SavePresCertificateUrlsParam { presId = 8, certificateUrls = new List<string> { "http://oss/a.jpg", "http://oss/b.jpg" } };
                var rsp = new LORVETRO.Trade.YiBaoService.Entries.Result<object>();
                trade.ExcTrade("YiBaoService", "SavePresCertificateUrls", param, ref rsp);
                Assert.Equal(0, rsp.resultCode);
                var other = new LORVETRO.Trade.YiBaoService.Entries.Result<object>();
                trade.ExcTrade("YiBaoService", "SavePresCertificateUrls", new SavePresCertificateUrlsParam { presId = 9 }, ref other);
                Assert.Equal(3, other.resultCode);

                Assert.Equal("/SavePresCertificateUrls", server.Requests[0].Path);
                Assert.Equal(8, (long)Body(server.Requests[0])["presId"]);
                Assert.Equal(new[] { "http://oss/a.jpg", "http://oss/b.jpg" }, Body(server.Requests[0])["certificateUrls"].Select(u => (string)u));
            }
        }

        // MedicalRecordUpload: the uploaded record pictures go to the compliance service with the user's ftId.
        [Fact]
        public void RevisitRecordsAreSubmittedWithTheUsersId()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(r.Path == "/getInsideToken"
                ? "{\"returnCode\":{\"key\":\"C00010000\"},\"data\":{\"token\":\"T1\"}}"
                : "{\"returnCode\":{\"key\":\"C00010000\"},\"data\":\"ok\"}")))
            {
                ComplianceTradeConstData.tokenValue = null;
                ProgramEntry.Point("ComplianceGetTokenService", server.Url);
                var trade = ProgramEntry.Point("ComplianceService", server.Url);
                var req = new UploadCaseReq { caseList = new List<string> { "http://oss/legal_pic/1.jpg" }, ftId = "F9" };
                var rsp = new LORVETRO.Trade.Compliance.Entries.Result<string>();
                trade.ExcTrade<UploadCaseReq, LORVETRO.Trade.Compliance.Entries.Result<string>>("ComplianceService", "pcUploadCase", req, ref rsp);

                Assert.Equal("C00010000", rsp.returnCode.key);
                var upload = server.Requests.Last();
                Assert.Equal("/pcUploadCase", upload.Path);
                Assert.Equal("F9", (string)Body(upload)["ftId"]);
                Assert.Equal("http://oss/legal_pic/1.jpg", (string)Body(upload)["caseList"][0]);
            }
        }

        // BuyDrugControl: the buyer's phone of the consultation, before the purchase QR is drawn.
        [Fact]
        public void BuyersPhoneComesByTheConsultationId()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":\"13800000000\"}")))
            {
                var trade = ProgramEntry.Point("APPMWebService", server.Url);
                var rsp = new APPMResult { resultCode = -1000 };
                trade.ExcTrade<GetPhoneByBusinessIdParam, APPMResult>("APPMWebService", "GetPhoneByBusinessId", new GetPhoneByBusinessIdParam { businessId = 4321 }, ref rsp);

                Assert.Equal(0, rsp.resultCode);
                Assert.Equal("13800000000", rsp.result);
                Assert.Equal("/GetPhoneByBusinessId", server.Requests[0].Path);
                Assert.Equal(4321, (long)Body(server.Requests[0])["businessId"]);
            }
        }

        // ThirdPrescriptionCheckingWindow: the audit status of a third-party prescription, with its code as text.
        [Fact]
        public void ThirdPartyAuditStatusComesWithItsCode()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(
                "{\"resultCode\":\"0\",\"result\":{\"status\":\"2\",\"busiId\":\"B5\",\"auditUrl\":\"http://audit/5\"}}")))
            {
                var trade = ProgramEntry.Point("ThirdPartyPrescriptionService", server.Url);
                var rsp = new LORVETRO.Trade.Imp.Result<GetAuitStatusData>();
                trade.ExcTrade("ThirdPartyPrescriptionService", "getAuitStatus", new GetAuitStatusParam { busiId = "B5", storeId = "12" }, ref rsp);

                Assert.Equal("0", rsp.resultCode);
                Assert.Equal("2", rsp.result.status);
                Assert.Equal("http://audit/5", rsp.result.auditUrl);
                Assert.Equal("/getAuitStatus", server.Requests[0].Path);
                Assert.Equal("B5", (string)Body(server.Requests[0])["busiId"]);
            }
        }
    }
}
