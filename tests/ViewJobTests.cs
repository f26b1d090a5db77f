/*
 * Drives the non-WPF view-models and business singletons through their commands against a local
 * HTTP server, then checks both the state they expose and the request bodies they send. Results
 * that the screens get over the MvvmLight default messenger are caught by registering a throwaway
 * recipient under the token in question and unregistering it at the end, so later tests do not
 * receive them. Endpoints are redirected with ProgramEntry.Point, and shared singletons such as
 * RequestCachData and DtpSelectedDrugs are set or cleared first, because their state outlives a
 * single test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DradaRio.Business;
using DradaRio.Drug;
using GalaSoft.MvvmLight.Messaging;
using LORVETRO.Trade;
using LORVETRO.Trade.DTP.Entries.ResponeEntry;
using LORVETRO.UI.View.Mode;
using LORVETRO.UI.View.Mode.SerializableData;
using LORVETRO.UI.View.ViewMode;
using LORVETRO.UI.View.ViewMode.DTP;
using DrugItem = LORVETRO.Trade.DTP.Entries.ResponeEntry.DrugItem;
using Newtonsoft.Json.Linq;
using Tests.TestSupport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The view-models of 031's screens that touch no WPF type: DTP orders by phone (MedicineOrder),
    /// the DTP cart (Drugs / SelectedDrugsWindow), the drug choice (ChooseDrugWindow), the pharmacist's no-pass reason
    /// (ChooseNoPassReasonWindow) and the foreign visitor's prescription photos (ForeignPrescription); and the remote
    /// re-visit patient MainWindow fetches.
    /// </summary>
    public class ViewJobTests
    {
        /// <summary>
        /// One page holding a single order, while count 4 gives the total used for paging; its
        /// goods total of 30.5 still includes the delivery price of 10.
        /// </summary>
        private const string Orders = "{\"resultCode\":0,\"result\":{\"count\":4,\"list\":[{\"orderId\":\"O1\",\"userName\":\"张三\","
            + "\"linkWay\":\"13800000000\",\"totalsproduct\":30.5,\"dispathPrice\":10,\"totalMarket\":40,\"createTime\":\"2024-01-02 10:00:00\","
            + "\"drugs\":[{\"title\":\"药A\",\"firm\":\"厂A\",\"spec\":\"10g\",\"goodsNum\":2}]}]}}";

        [Fact]
        public void DtpOrdersAreFoundByPhoneInPagesOfThree()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(Orders)))
            {
                RequestCachData.Instance.storeID = "12";
                ProgramEntry.Point("DTPTransferService", server.Url);
                // The phone is typed with spaces, but the request below carries 13800000000, so
                // the spaces are dropped before sending.
                var vm = new MedicineOrderVM { Phone = "138 0000 0000" };

                vm.FindCMD.Execute(null);

                // TotalPage is the count divided by the page size and rounded up: 4 orders in rows
                // of 3 give 2.
                Assert.Equal(2, vm.TotalPage);
                var order = vm.Items.Single();
                Assert.Equal("O1", order.OrderId);
                Assert.Equal(20.5, order.Totalsproduct); // goods only: the delivery price is taken off
                Assert.Equal(30.5, order.TotalPrice);
                Assert.Equal(new[] { "药A" }, order.Drugs.Select(d => d.DrugName));
                // NextCMD fetches again with page 2, as the page numbers of the request bodies
                // below confirm.
                vm.NextCMD.Execute(null);
                Assert.Equal(2, vm.CurrentPage);

                var bodies = server.Requests.Select(r => JObject.Parse(r.Text)).ToArray();
                Assert.Equal("/getOrderList", server.Requests[0].Path);
                Assert.Equal("13800000000", (string)bodies[0]["phone"]);
                Assert.Equal("12", (string)bodies[0]["storeId"]);
                Assert.Equal(new[] { 1, 2 }, bodies.Select(b => (int)b["page"]));
                Assert.All(bodies, b => Assert.Equal(3, (int)b["rows"]));
            }
        }

        [Fact]
        public void NoPhoneAsksNothingAndAServerErrorKeepsTheListAndTellsTheScreen()
        {
            bool? told = null;
            var recipient = new object();
            Messenger.Default.Register<bool>(recipient, "dtpGetOrder", b => told = b, true);
            int calls = 0;
            // The first reply is the order list and every later one is an error with resultCode 5.
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(++calls == 1 ? Orders : "{\"resultCode\":5,\"msg\":\"x\"}")))
            {
                ProgramEntry.Point("DTPTransferService", server.Url);
                var vm = new MedicineOrderVM();
                // With no phone entered, the find command sends no request at all.
                vm.FindCMD.Execute(null);
                Assert.Empty(server.Requests);

                vm.Phone = "13800000000";
                vm.FindCMD.Execute(null);
                // Refresh repeats the query, gets the error, reports false under dtpGetOrder and
                // leaves the earlier items in place.
                vm.RefreshCMD.Execute(null);

                Assert.Equal(2, server.Requests.Count);
                Assert.False(told);
                Assert.Equal("O1", vm.Items.Single().OrderId);
            }
            Messenger.Default.Unregister(recipient);
        }

        /// <summary>
        /// Builds a cart drug with one spec option priced 9.5; a stock of 0 marks a drug that the
        /// cart takes but the consult leaves out.
        /// </summary>
        private static DrugItem Drug(string id, int stock) => new DrugItem
        {
            id = id, title = "药" + id, firm = "厂",
            drugDetail = new DrugDetail { spec = new Spec { specOption = new List<SpecOption>
                { new SpecOption { id = "s" + id, title = "盒", productprice = 9.5, marketprice = 12, stock = stock } } } }
        };

        [Fact]
        public void TheDtpCartTakesFiveDistinctDrugsAndAsksAboutThoseInStock()
        {
            var statuses = new List<int>();
            List<ConfirmDrugItem> asked = null;
            var recipient = new object();
            Messenger.Default.Register<int>(recipient, "DtpAddDrugStatus", statuses.Add, true);
            Messenger.Default.Register<List<ConfirmDrugItem>>(recipient, "DtpConsult", l => asked = l, true);
            // The cart lives on a singleton, so it is emptied before and after the test to keep
            // other tests' drugs out.
            DtpSelectedDrugs.Instance.SelectedDrugs.Clear();
            var vm = new SelectedDrugsViewModel();

            foreach (var id in new[] { "1", "2", "3", "4" })
                vm.add(Drug(id, 1));
            // After the first four, a repeat of drug 1 is refused with -4, drug 5 with no stock is
            // still taken with 0, a sixth distinct drug hits the limit of five with -3, and null
            // gives -2.
            vm.add(Drug("1", 1));
            vm.add(Drug("5", 0));
            vm.add(Drug("6", 1));
            vm.add(null);
            vm.ConsultCommand.Execute(null);

            Assert.Equal(new[] { 0, 0, 0, 0, -4, 0, -3, -2 }, statuses); // a repeat, then the sixth drug, are refused
            Assert.Equal(new[] { "1", "2", "3", "4" }, asked.Select(d => d.Id)); // drug 5 has no stock
            Assert.Equal(new[] { "s1", "盒" }, new[] { asked[0].SpecificationID, asked[0].Specification });
            Assert.Equal(9.5, asked[0].Price);
            // DrugDetails counts all five accepted drugs, the stockless one included, while the
            // consult list holds only four.
            Assert.Equal(5, DTPBusinessDmn.Instance.DrugDetails.Count);
            Messenger.Default.Unregister(recipient);
            DtpSelectedDrugs.Instance.SelectedDrugs.Clear();
        }

        [Fact]
        public void SubmittingNoDrugIsRefusedWithAPromptAndSendsNoDrugs()
        {
            var vm = new LORVETRO.UI.View.ViewMode.Home.ChooseDrugVM(); // reads Config/Data/ApprovalNumber.xml
            var said = new List<string>();
            object sent = null;
            var recipient = new object();
            Messenger.Default.Register<string>(recipient, "ChooseDrugPrompt", said.Add, true);
            Messenger.Default.Register<List<SyreTia.DataDefine.Entity.Drug.PcDrug>>(recipient, "SelectedDrugSubmit", d => sent = d, true);

            vm.SubmitCommand.Execute(null);

            Assert.Equal(new[] { "请先选择药品再提交！" }, said);
            Assert.Null(sent); // the drug window closes as chosen only on drugs sent
            Messenger.Default.Unregister(recipient);
        }

        [Fact]
        public void ANoPassReasonWithSubReasonsNeedsOneAndIsSubmittedAsReasonAndSubReason()
        {
            PrescriptionNoPassNode sent = null;
            var recipient = new object();
            Messenger.Default.Register<PrescriptionNoPassNode>(recipient, "ChooseNoPassReasonSuccess", n => sent = n, true);
            var vm = new ChooseReasonVM(); // reads Config/Data/PrescriptionNoPassReasons.xml

            var first = vm.NoPassReasons.PrescriptionNoPassNodes[0];
            // Choosing a top-level reason that has sub-reasons lists them in SecondLevelReasons
            // and keeps submit off until one is picked; the test relies on node 0 of the XML
            // having two sub-reasons and node 2 having none.
            vm.SelectCommand.Execute(first);
            Assert.False(vm.CanSubmit);
            Assert.Equal(new[] { 1, 2 }, vm.SecondLevelReasons.Select(n => n.Index));
            vm.SelectCommand.Execute(vm.SecondLevelReasons[1]);
            Assert.True(vm.CanSubmit);
            vm.SubmitCommand.Execute(null);

            // The submitted reason joins both levels as Reason (SubReason), and the submit clears
            // the choice.
            Assert.Equal(first.Reason + " (" + first.PrescriptionNoPassNodes[1].Reason + ")", sent.Reason);
            Assert.False(vm.CanSubmit); // ready for the next prescription
            sent = null;
            vm.SubmitCommand.Execute(null);
            Assert.Null(sent); // nothing chosen, nothing sent
            // A reason without sub-reasons, chosen after a sub-reason of another, is sent alone.
            vm.SelectCommand.Execute(first);
            vm.SelectCommand.Execute(vm.SecondLevelReasons[0]);
            var other = vm.NoPassReasons.PrescriptionNoPassNodes[2];
            vm.SelectCommand.Execute(other);
            vm.SubmitCommand.Execute(null);
            Assert.Equal(other.Reason, sent.Reason);
            Messenger.Default.Unregister(recipient);
        }

        // MainWindow asks the partner service for the re-visit patient when the command line gave a card and an ICP code.
        [Fact]
        public void RemoteRevisitPatientComesFromThePartnerServiceWhenCardAndIcpAreGiven()
        {
            // The reply is an XML string element whose escaped content carries errCode 0 and the
            // patient fields that end up in Name, Height and the rest.
            const string answer = "<string xmlns=\"http://tempuri.org/\">&lt;businessdata&gt;&lt;errCode&gt;0&lt;/errCode&gt;"
                + "&lt;name&gt;李四&lt;/name&gt;&lt;sex&gt;2&lt;/sex&gt;&lt;birthday&gt;19800102&lt;/birthday&gt;"
                + "&lt;height&gt;172.5&lt;/height&gt;&lt;weight&gt;60&lt;/weight&gt;&lt;/businessdata&gt;</string>";
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(answer)))
            {
                var dmn = DravoVelRemoteBusinessDmn.Instance;
                dmn.WebServiceBaseUrl = server.Url;
                dmn.CardNo = "C9";
                dmn.IcpCode = null;
                Assert.False(dmn.isNeedGetUserInfo());

                dmn.IcpCode = "icp1";
                // The && runs GetUserInfo only once isNeedGetUserInfo holds, which takes both the
                // card number and the ICP code.
                Assert.True(dmn.isNeedGetUserInfo() && dmn.GetUserInfo());

                Assert.Equal("李四", dmn.Name);
                Assert.Equal(172.5, dmn.Height);
                var req = server.Requests.Single();
                Assert.Equal("/Webservice/WebServiceToRemote.asmx/WebServiceToRemote", req.Path);
                // The body is form-encoded, so plus signs turn back into spaces before
                // percent-unescaping exposes the XML; card C9 appears as 4339, the hex ASCII codes
                // of C and 9.
                var xml = Uri.UnescapeDataString(req.Text.Replace('+', ' '));
                Assert.Contains("<cardNo>4339</cardNo>", xml); // the card number in hex
                Assert.Contains("<functioncode>2111</functioncode>", xml);
            }
        }

        // Only the submit runs here: the upload command's method also holds the WPF prompt, which Mono cannot load.
        [Fact]
        public void ForeignVisitorsPhotosAreSubmittedWithTheChosenKindOrTheFailureIsShown()
        {
            var told = new List<bool>();
            // The submit result arrives on another thread, so each result releases the semaphore,
            // and the test waits up to five seconds before the next step.
            var answered = new SemaphoreSlim(0);
            var recipient = new object();
            Messenger.Default.Register<bool>(recipient, "SubmitPhotoResult", b => { told.Add(b); answered.Release(); }, true);
            int calls = 0;
            // The first submit gets resultCode 0 and must report true; the second gets resultCode
            // 5 and must report false.
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(++calls == 1 ? "{\"resultCode\":0}" : "{\"resultCode\":5,\"msg\":\"x\"}")))
            {
                ProgramEntry.Point("APPMWebService", server.Url);
                RequestCachData.Instance.storeID = "12";
                ConsultBusinessDmn.Instance.IsChineseDrugPres = 1;
                var vm = new ForeignPrescriptionViewModel();

                vm.SubmitCMD.Execute(null);
                Assert.True(answered.Wait(5000));
                vm.SubmitCMD.Execute(null);
                Assert.True(answered.Wait(5000));

                Assert.Equal(new[] { true, false }, told);
                var body = JObject.Parse(server.Requests[0].Text);
                Assert.Equal("/saveStoreRecipePics", server.Requests[0].Path);
                // The store id set as the string 12 goes out as a number, and type 1 follows
                // IsChineseDrugPres = 1.
                Assert.Equal(12, (long)body["storeId"]);
                Assert.Equal(1, (int)body["type"]);
            }
            Messenger.Default.Unregister(recipient);
        }
    }
}
