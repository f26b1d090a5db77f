/*
 * Points the trade services at a LocalHttpServer whose handler answers by request path, then
 * checks both what the program made of the replies and what it sent. The static constructor fills
 * the store ID and token in the shared RequestCachData before either test runs. Body parses a
 * recorded request's text as JSON so its fields can be checked.
 */
using System.Collections.Generic;
using System.Linq;
using DradaRio.Store;
using JalriNix.Common;
using JalriNix.Home;
using LORVETRO.Trade;
using Newtonsoft.Json.Linq;
using Tests.TestSupport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The non-WPF helpers of 025's consultation screens: the pharmacist list (OnLinePharmacist) and
    /// the ID-card scan (CardRecognitionViewModel), through the program's trade service.
    /// </summary>
    public class ConsultScreenJobTests
    {
        static ConsultScreenJobTests()
        {
            RequestCachData.Instance.storeID = "12";
            RequestCachData.Instance.tokenId = "tk";
        }

        private static JObject Body(LocalHttpServer.Request r) => JObject.Parse(r.Text);

        // RecipeCheckPageVM: the pharmacists of the chain and of the online service, free ones first.
        [Fact]
        public void PharmacistsComeFreeBeforeBusy_TheCodeSaysWhichSourceAnswered()
        {
            // The handler lambda captures these two locals, so changing them later changes the
            // next replies without starting a new server.
            bool chainFails = false;
            int endHour = 24;
            using (var server = new LocalHttpServer(r =>
            {
                switch (r.Path)
                {
                    case "/timeCalibration": return LocalHttpServer.Reply.Json("{\"timeStamp\":1700000000}");
                    // The configured hours run from 0 to endHour; setting endHour to 0 at the end
                    // puts the current time outside them.
                    case "/GetPharmacistConfig": return LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":[{\"status\":1,\"startHour\":0,\"endHour\":" + endHour + "}]}");
                    case "/GetWWZPharmacistStatus": return LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":[{\"account\":\"w1\",\"status\":1},{\"account\":\"w2\",\"status\":0}]}");
                    default:
                        // Any other path is the chain's pharmacist list, which chainFails turns
                        // into an HTTP 500.
                        return chainFails ? new LocalHttpServer.Reply { Status = 500 }
                            : LocalHttpServer.Reply.Json("{\"resultCode\":0,\"result\":[{\"account\":\"c1\",\"status\":0},{\"account\":\"c2\",\"status\":1},{\"account\":\"c3\",\"status\":2}]}");
                }
            }))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                ProgramEntry.Point("GetRemoteServerTimeService", server.Url);
                var ph = OnLinePharmacist.Instance;

                // Cleared so the config is asked for again; it is cleared again below after
                // endHour changes.
                StoreInfoDmn.Instance.IsGetChainPharmacistConfig = false;
                Assert.Equal(0, ph.GetChainAndWWZPharmacistStatus(null));
                // Status 0 comes before status 1, and status 2 is dropped: w2 and c1 (0), then w1
                // and c2 (1), while c3 (2) is missing.
                Assert.Equal(new[] { "w2", "c1", "w1", "c2" }, ph.AllPharmacistStatus.Select(p => p.account));
                var wwz = server.Requests.First(r => r.Path == "/GetWWZPharmacistStatus");
                // A null argument leaves the zycf field out of the WWZ request.
                Assert.Null((int?)Body(wwz)["zycf"]);
                // The chain request is sent last and carries type 0.
                Assert.Equal(0, (int)Body(server.Requests.Last())["type"]);

                chainFails = true;
                // With the chain call failing, the code is 1 and only the WWZ pharmacists remain,
                // still with the free one first.
                Assert.Equal(1, ph.GetChainAndWWZPharmacistStatus(1));
                Assert.Equal(new[] { "w2", "w1" }, ph.AllPharmacistStatus.Select(p => p.account));

                // outside the configured hours only the chain's pharmacists are asked for
                chainFails = false;
                endHour = 0;
                StoreInfoDmn.Instance.IsGetChainPharmacistConfig = false;
                int wwzCalls = server.Requests.Count(r => r.Path == "/GetWWZPharmacistStatus");
                Assert.Equal(2, ph.GetChainAndWWZPharmacistStatus(null));
                // The WWZ request count is unchanged, so outside the hours no WWZ request is made
                // and the code is 2.
                Assert.Equal(wwzCalls, server.Requests.Count(r => r.Path == "/GetWWZPharmacistStatus"));
                Assert.Equal(new[] { "c1", "c2" }, ph.AllPharmacistStatus.Select(p => p.account));
            }
        }

        // CardRecognitionCtrl: the captured card goes to getIdCardScanResult; only a name and a number count.
        [Fact]
        public void ScannedCardGivesNameAndNumber_AMissingNameOrAnErrorGivesNothing()
        {
            // The handler dequeues one reply per request, so the three calls below get these
            // replies in order.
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

                // The image text and the type reach the request body unchanged, as the checks at
                // the end show.
                var card = vm.GetIdCardInfoAndPrompt("QUJD", 2);
                Assert.Equal("张三", card.name);
                Assert.Equal("110101199003077777", card.idNo);
                // An empty name gives null even though the number is present.
                Assert.Null(vm.GetIdCardInfoAndPrompt("QUJD", 1));
                // A resultCode other than 0 gives null.
                Assert.Null(vm.GetIdCardInfoAndPrompt("QUJD", 1));

                var first = server.Requests[0];
                Assert.Equal("/getIdCardScanResult", first.Path);
                Assert.Equal("QUJD", (string)Body(first)["imageBase64"]);
                Assert.Equal(2, (int)Body(first)["type"]);
            }
        }
    }
}
