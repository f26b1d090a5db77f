using System;
using System.Linq;
using DradaRio.Business;
using DradaRio.CacheManager;
using DradaRio.Service;
using DradaRio.SysPara;
using Tests.TestSupport;
using Xunit;

namespace Tests
{
    public class DradaRioTests
    {
        [Fact]
        public void HomeMenuShowsTheItemsTheServerSwitchesOn()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json("{\"resultCode\":\"0\",\"result\":[{\"key\":\"KQuickPrescriptionEnable\",\"value\":1},"
                + "{\"key\":\"KHuNanMedicalInsuranceEnable\",\"value\":0},{\"key\":\"storeName\",\"value\":0,\"strValue\":\"一号店\"}]}")))
            {
                ProgramEntry.Point("APPMWebService", server.Url);

                Assert.Equal(0, APPMWebService.Instance.LoadFunctionConfigFromServer());

                Assert.Equal("/GetFunctionConfig", server.Requests.Single().Path);
                Assert.Equal("一号店", LORVETRO.Trade.RequestCachData.Instance.storeName);
            }

            var names = ParasConditionContainer.Instance.FunctionItems.Select(i => i.displayName).ToList();

            Assert.Contains("快速取药", names);
            Assert.Contains("名医问诊", names); // kFamousDoctor is on unless the server says otherwise
            Assert.DoesNotContain("湖南医保", names);
            var quick = ParasConditionContainer.Instance.FunctionItems.First(i => i.displayName == "快速取药");
            Assert.True(Enum.TryParse(quick.EntryType, out JalriNix.EntryType type));
            Assert.Equal(JalriNix.EntryType.QuickPres, type);
        }

        [Fact]
        public void ClearDataResetsEveryRegisteredDmn()
        {
            ConsultBusinessDmn.Instance.ConsultType = ValmeViaType.Phar;

            GlobalCacheDataMng.Instance.ClearData();

            Assert.Equal(ValmeViaType.None, ConsultBusinessDmn.Instance.ConsultType);
        }

        [Fact]
        public void RemoteRevisitPatientDataComesFromThePartnerService()
        {
            const string answer = "<string xmlns=\"http://tempuri.org/\">&lt;businessdata&gt;&lt;errCode&gt;0&lt;/errCode&gt;"
                + "&lt;name&gt;张三&lt;/name&gt;&lt;sex&gt;1&lt;/sex&gt;&lt;birthday&gt;1980-01-02&lt;/birthday&gt;"
                + "&lt;height&gt;172.5&lt;/height&gt;&lt;weight&gt;65&lt;/weight&gt;&lt;/businessdata&gt;</string>";
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(answer)))
            {
                var dmn = DravoVelRemoteBusinessDmn.Instance;
                dmn.WebServiceBaseUrl = server.Url;
                dmn.CardNo = "AB";
                dmn.IcpCode = "icp1";

                Assert.True(dmn.GetUserInfo());

                Assert.Equal("张三", dmn.Name);
                Assert.Equal(172.5, dmn.Height);
                Assert.Equal(65, dmn.Weight);
                var req = server.Requests.Single();
                Assert.Equal("/Webservice/WebServiceToRemote.asmx/WebServiceToRemote", req.Path);
                var xml = Uri.UnescapeDataString(req.Text.Replace('+', ' '));
                Assert.Contains("<cardNo>4142</cardNo>", xml);
                Assert.Contains("<functioncode>2111</functioncode>", xml);
            }
        }
    }
}
