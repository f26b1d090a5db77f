/*
 * Checks that the function switches from GetFunctionConfig decide the home menu items and set the
 * store name, and that ClearData resets the consult type. The menu is read after the server is
 * disposed, so the items come from the one load, not from a new request.
 */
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
            // resultCode comes as the string "0" here; the storeName item carries its text in
            // strValue.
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
            // Value 0 keeps the Hunan insurance item off the menu.
            Assert.DoesNotContain("湖南医保", names);
            var quick = ParasConditionContainer.Instance.FunctionItems.First(i => i.displayName == "快速取药");
            // An item's EntryType is a string that must parse to the EntryType enum.
            Assert.True(Enum.TryParse(quick.EntryType, out JalriNix.EntryType type));
            Assert.Equal(JalriNix.EntryType.QuickPres, type);
        }

        [Fact]
        public void ClearDataResetsTheConsultType()
        {
            // Set to a value other than None so the reset can be seen.
            ConsultBusinessDmn.Instance.ConsultType = ValmeViaType.Phar;

            GlobalCacheDataMng.Instance.ClearData();

            Assert.Equal(ValmeViaType.None, ConsultBusinessDmn.Instance.ConsultType);
        }
    }
}
