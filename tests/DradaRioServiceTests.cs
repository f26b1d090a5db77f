/*
 * Runs APPMWebService and YiBaoService calls against a LocalHttpServer: paging of doctor details,
 * the paths and fields of the pharmacist-audit calls, the insurance doctor and waiting-list calls,
 * and the codes that come back when calls fail. Each test points the services at the server with
 * ProgramEntry.Point, then checks the ref outputs and server.Requests. The static constructor's
 * store ID reaches request bodies, as the waiting-list check shows.
 */
using System.Collections.Generic;
using System.Linq;
using DradaRio.Business;
using DradaRio.Service;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.RequestEntry;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.YiBaoService.Entries;
using Newtonsoft.Json.Linq;
using Tests.TestSupport;
using Xunit;
using AuditResult = LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.Result<object, LORVETRO.Trade.APPMWebService.Entries.ResponseEntry.SavaLocalPharmAuditData>;

namespace Tests
{
    public class DradaRioServiceTests
    {
        static DradaRioServiceTests()
        {
            RequestCachData.Instance.storeID = "12";
            RequestCachData.Instance.tokenId = "tk";
        }

        private static JObject Body(LocalHttpServer.Request r) => JObject.Parse(r.Text);

        // The program asks for details as DoctorInfo/FamousDoctor/YiBaoDoctor, which hold a WPF ImageSource and
        // cannot load under Mono; this generic call is run with DoctorStatus, its paging does not depend on it.
        [Fact]
        public void DoctorDetailsAreAskedInPagesOfFifty()
        {
            // The reply echoes each requested account as a detail, so the details list mirrors the
            // request pages.
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(
                "{\"resultCode\":0,\"result\":" + new JArray(((JArray)Body(r)["accounts"]).Select(a => new JObject { ["account"] = a })) + "}")))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                // Fifty-one accounts are one more than a page, so a second request is made with 1.
                var accounts = Enumerable.Range(1, 51).Select(i => "d" + i).ToList();
                var details = new List<DoctorStatus>();
                Assert.Equal(0, APPMWebService.Instance.GetDoctorsDetails(accounts, ref details));

                // The details keep the order of the accounts across both pages.
                Assert.Equal(accounts, details.Select(d => d.account));
                Assert.Equal(new[] { 50, 1 }, server.Requests.Select(r => ((JArray)Body(r)["accounts"]).Count));
            }
        }

        [Fact]
        public void AuditPicturesAndLocalPharmacistAuditUseTheCommandOfTheRecipeType()
        {
            // Replies by path; any other path, here the audit save, gets the resultObject form.
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(
                r.Path == "/GetHotelPharm" ? "{\"resultCode\":0,\"result\":[{\"account\":\"p1\",\"fullName\":\"王药师\"}]}"
                : r.Path == "/showRecipe" ? "{\"resultCode\":0,\"result\":{\"url\":\"http://pic/1.png\",\"status\":1}}"
                : "{\"resultCode\":0,\"resultObject\":{\"status\":2,\"reason\":\"r\"}}")))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                var pharms = new List<LocalPharm>();
                Assert.Equal(0, APPMWebService.Instance.GetLocalPharm(77, ref pharms));
                Assert.Equal("王药师", pharms.Single().fullName);
                var pic = new SearchPicRsp();
                // The code argument "A01" is sent as the code field of showRecipe.
                Assert.Equal(0, APPMWebService.Instance.PcSearchPicUrl(77, ref pic, "A01"));
                Assert.Equal("http://pic/1.png", pic.url);
                var saved = new AuditResult();
                var audit = new SavaLocalPharmAudit { acount = "p1", busiId = 77, status = 1, code = "D01" };
                Assert.Equal(0, APPMWebService.Instance.SaveLocalPharmAudit(audit, ref saved));
                // The audit save is read from resultObject, not result.
                Assert.Equal(2, saved.resultObject.status);

                var reqs = server.Requests.ToArray();
                Assert.Equal(new[] { "/GetHotelPharm", "/showRecipe", "/saveStorePharmacistAuditResult" }, reqs.Select(r => r.Path));
                Assert.Equal(77, (long)Body(reqs[0])["businessId"]);
                Assert.Equal("A01", (string)Body(reqs[1])["code"]);
                // The field is spelled acount, as in SavaLocalPharmAudit.
                Assert.Equal("p1", (string)Body(reqs[2])["acount"]);
            }
        }

        [Fact]
        public void InsuranceHospitalDoctorsAndHunanWaitingPrescriptions()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(
                r.Path == "/getYibaoDoctors" ? "{\"resultCode\":0,\"msg\":\"m\",\"result\":{\"fixmedinsCode\":\"H1\",\"doctors\":[{\"account\":\"y2\"}]}}"
                : "{\"resultCode\":0,\"result\":{\"total\":1,\"list\":[{\"id\":5,\"patientName\":\"李四\"}]}}")))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                ProgramEntry.Point("YiBaoService", server.Url);
                var yb = new GetYibaoHospitalDoctorsData<DoctorStatus>();
                string msg = null;
                // The command name passed first becomes the request path.
                Assert.Equal(0, YiBaoService.Instance.GetDocrotStatus("getYibaoDoctors", new GetDoctorsReq { type = 1, online = 1 }, ref yb, ref msg));
                Assert.Equal("y2", yb.doctors.Single().account);
                Assert.Equal("y2", APPMWebService.Instance.GetDoctorAccountStrBy(yb.doctors));
                // Doctors without an account give no accounts, which the insurance steps take as no doctor online.
                Assert.Equal("", APPMWebService.Instance.GetDoctorAccountStrBy(new List<DoctorStatus> { new DoctorStatus() }));
                Assert.Equal("H1", ConsultBusinessDmn.Instance.hospitalCode);
                var waiting = new YiBaoWaitPresListData();
                Assert.Equal(0, YiBaoService.Instance.GetYiBaoShowWaitPresList(2, 10, ref waiting));
                Assert.Equal("李四", waiting.list.Single().patientName);

                var reqs = server.Requests.ToArray();
                // Index 1, because GetDoctorAccountStrBy sends no request, so only getYibaoDoctors
                // came before.
                Assert.Equal("/YiBaoShowWaitPresList", reqs[1].Path);
                // storeId 12 comes from the static constructor's RequestCachData; page and rows
                // are the arguments 2 and 10.
                Assert.Equal(new[] { 12, 2, 10 }, new[] { "storeId", "page", "rows" }.Select(k => (int)Body(reqs[1])[k]));
            }
        }

        [Fact]
        public void ServerErrorCodesFailedCallsAndMissingDetailsComeBackAsCodesAndLeaveTheOutputs()
        {
            // resultCode 5 for two paths, an empty detail list for one, and HTTP 500 for every
            // other path.
            using (var server = new LocalHttpServer(r =>
                r.Path == "/GetHotelPharm" || r.Path == "/YiBaoShowWaitPresList" ? LocalHttpServer.Reply.Json("{\"resultCode\":5}")
                : r.Path == "/GetDoctorsDetail" ? LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":[]}")
                : new LocalHttpServer.Reply { Status = 500 }))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                ProgramEntry.Point("YiBaoService", server.Url);
                var pharms = new List<LocalPharm>();
                Assert.Equal(5, APPMWebService.Instance.GetLocalPharm(1, ref pharms));
                // The server's code 5 is returned as it is, and the list stays empty.
                Assert.Empty(pharms);
                var waiting = new YiBaoWaitPresListData();
                Assert.Equal(5, YiBaoService.Instance.GetYiBaoShowWaitPresList(1, 10, ref waiting));
                Assert.Null(waiting.list);
                var pic = new SearchPicRsp();
                // The same HTTP 500 gives -1001 here but -101 from LoadFunctionConfigFromServer.
                Assert.Equal(-1001, APPMWebService.Instance.PcSearchPicUrl(1, ref pic));
                Assert.Null(pic.url);
                Assert.Equal(-101, APPMWebService.Instance.LoadFunctionConfigFromServer());
                var details = new List<DoctorStatus>();
                // An empty detail list gives -2; an empty account list gives -3.
                Assert.Equal(-2, APPMWebService.Instance.GetDoctorsDetails(new List<string> { "d1" }, ref details));
                Assert.Equal(-3, APPMWebService.Instance.GetDoctorsDetails(new List<string>(), ref details));
                // Five requests: GetHotelPharm, YiBaoShowWaitPresList, showRecipe,
                // GetFunctionConfig and GetDoctorsDetail; the empty account list sends none.
                Assert.Equal(5, server.Requests.Count);
            }
        }
    }
}
