/*
 * Both tests send their request to a LocalHttpServer, then turn the reply into screen rows and
 * check the row fields and the request's path and body. The first counts calls so that only the
 * first request succeeds; the second sends the trade call itself through the object that
 * ProgramEntry.Point returns.
 */
using System.Collections.Generic;
using System.Linq;
using JalriNix.ViewModel;
using LORVETRO.Trade;
using LORVETRO.Trade.APPMWebService.Entries.ResponseEntry;
using LORVETRO.Trade.ThirdPartyPrescription.Entries;
using Newtonsoft.Json.Linq;
using Tests.TestSupport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The drugstore center's record screens as far as they run without WPF: the consult history's
    /// medical-insurance records (ConsultHistoryVM) and how a record becomes a row, and the third-party
    /// prescription list's rows (ThirdPartyRecordManager).
    /// </summary>
    public class DrugstoreCenterJobTests
    {
        private static JObject Body(LocalHttpServer.Request r) => JObject.Parse(r.Text);

        // ConsultHistoryControl, tab "医保": ConsultHistoryVM.GetMedicalInsuranceRecord, then each record to a row.
        [Fact]
        public void MedicalInsuranceConsultHistoryIsAskedByDateAndType_ARecordBecomesARow_AnErrorCodeComesBack()
        {
            // calls is the request count: the first request gets one record, and every later one
            // gets resultCode 5.
            int calls = 0;
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(++calls == 1
                ? "{\"resultCode\":0,\"result\":[{\"busiId\":9,\"startTime\":\"2024-03-01 10:00:00\",\"endTime\":\"2024-03-01 10:02:05\","
                  + "\"pharmName\":\"李明\",\"isBinding\":0,\"code\":\"C9\",\"type\":2,\"drugName\":[\"药A\"]}]}"
                : "{\"resultCode\":5,\"msg\":\"no\"}")))
            {
                // Set here because this class has no static constructor.
                RequestCachData.Instance.tokenId = "tk";
                ProgramEntry.Point("APPMWebService", server.Url);
                var vm = new ConsultHistoryVM();

                List<ConsultRecordAbstract> records = null;
                Assert.Equal(0, vm.GetMedicalInsuranceRecord("2024-03-01", "2024-03-02", 2, ref records));
                var row = HistoryItemAndRecordConvert.RecordToHistoryItem(records.Single());
                Assert.Equal(9, row.BusiId);
                Assert.True(row.CanBind);              // not bound to a phone yet
                // 10:00:00 to 10:02:05 is 125 seconds, shown as 2分05秒; 1 hour 2 minutes 5 seconds
                // below gives 62分05秒, so hours are not split out.
                Assert.Equal("2分05秒", row.Duration);
                Assert.Equal("62分05秒", HistoryItemAndRecordConvert.RecordToHistoryItem(new ConsultRecordAbstract
                    { busiId = 1, startTime = "2024-03-01 10:00:00", endTime = "2024-03-01 11:02:05" }).Duration);
                // The record lists one drug name and CanShowDrug is true.
                Assert.True(row.CanShowDrug);
                Assert.Equal("C9", row.Code);

                Assert.Equal("/getSdMedicareBusiness", server.Requests[0].Path);
                var body = Body(server.Requests[0]);
                Assert.Equal("2024-03-01", (string)body["startTime"]);
                Assert.Equal("2024-03-02", (string)body["endTime"]);
                Assert.Equal(2, (int)body["type"]);

                List<ConsultRecordAbstract> none = null;
                // The second request gets resultCode 5, which comes back as the return code.
                Assert.Equal(5, vm.GetMedicalInsuranceRecord("2024-03-01", "2024-03-02", 2, ref none));
            }
        }

        // ThirdPartyPrescription ("更多处方"): the service's list becomes the screen's rows (RecordListToDrugItemList);
        // GetRecords itself shows a WPF prompt on failure, which Mono cannot load, so the request is made here.
        [Fact]
        public void ThirdPartyPrescriptionsAreAskedForTheStoreAndShownWithTheirAuditUrl()
        {
            // Here resultCode and count come as strings.
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(
                "{\"resultCode\":\"0\",\"result\":{\"count\":\"1\",\"busiList\":[{\"busiId\":4,\"startTime\":\"2024-03-01 09:00\","
                + "\"auditUrl\":\"http://x/a\",\"status\":1,\"presType\":3,\"drugs\":[{\"drugName\":\"药B\",\"drugNum\":2,\"otc\":1}]}]}}")))
            {
                // Point gives back the trade object, which is called directly with the service and
                // command names.
                var trade = ProgramEntry.Point("ThirdPartyPrescriptionService", server.Url);
                var req = new GetCBusiListParam { type = "0", page = "1", rows = "6", storeId = "12", startTime = "2024-03-01", endTime = "2024-03-01" };
                var rsp = new LORVETRO.Trade.Imp.Result<GetCBusiListData>();
                trade.ExcTrade("ThirdPartyPrescriptionService", "getCBusiList", req, ref rsp);
                Assert.Equal("0", rsp.resultCode);

                var manager = new ThirdPartyRecordManager();
                var item = manager.RecordListToDrugItemList(rsp.result).Single();
                Assert.Equal(4, item.BusiId);
                // The record with an audit URL and status 1 can have its recipe viewed.
                Assert.True(item.CanViewRecipe);
                Assert.Equal("http://x/a", item.url);
                Assert.Equal(3, item.presType);
                Assert.Equal("药B", item.Drugs.Single().drugName);
                // A result with no busiList gives null, not an empty list.
                Assert.Null(manager.RecordListToDrugItemList(new GetCBusiListData()));

                // The command name getCBusiList becomes the request path.
                Assert.Equal("/getCBusiList", server.Requests[0].Path);
            }
        }
    }
}
