using System.Linq;
using DradaRio;
using LORVETRO.Trade.Interface;
using LORVETRO.Trade.WeChatSer.Entries;
using Newtonsoft.Json.Linq;
using Tests.TestSupport;
using Xunit;

namespace Tests
{
    // QrCodeDmn.GetQrcodeData returns a QrcodeData, which holds a WPF ImageSource and cannot load under Mono;
    // this runs its create-code calls as it makes them (same commands, request and result types, the generic
    // ExcTrade for an IRequestEntry) and reads the result the way it does: a URL to show, or resultCode and msg.
    public class QrCodeRequestTests
    {
        [Fact]
        public void CreateCodeCallsOfTheQrScreensReachTheirCommandsAndGiveTheCodeOrTheError()
        {
            using (var server = new LocalHttpServer(r => LocalHttpServer.Reply.Json(
                r.Path == "/createYbCode" ? "{\"resultCode\":\"0\",\"result\":\"http://pic/yb.png\"}"
                : r.Path == "/ctrateQRCode2" ? "{\"resultCode\":\"0\",\"result\":{\"url\":\"http://wx/q\",\"picType\":\"1\",\"expire_seconds\":600}}"
                : "{\"resultCode\":\"7\",\"msg\":\"门店未开通\"}")))
            {
                ITradeInterface trade = ProgramEntry.Point("WeChatOfficialService", server.Url);

                // 江苏医保 and 医保购药 (JinagSuMI, WelriRenMI)
                var yb = new Result<string>();
                trade.ExcTrade<IRequestEntry, Result<string>>("WeChatOfficialService", "createYbCode",
                    new WeChatCreateQcCodeReq { type = "2", update = "0", version = "v1", storeId = "12", mac = "m" }, ref yb);
                Assert.Equal("0", yb.resultCode);
                Assert.Equal("http://pic/yb.png", yb.result);

                // 医保处方 (ShanDongMedicalInsurance): the window's GetMedicalInsuranceParam
                var sd = new Result<WCOAResult>();
                trade.ExcTrade<IRequestEntry, Result<WCOAResult>>("WeChatOfficialService", "ctrateQRCode2",
                    new GetMedicalInsuranceParam { type = "12", source = "13", storeId = "12", sessionId = "s1" }, ref sd);
                Assert.Equal("http://wx/q", sd.result.Url);
                Assert.Equal("1", sd.result.PicType);

                // 用户协议3 and 慢病复诊 (BeforeScan, RealName): a refused code gives the code and message the control shows
                var rn = new Result<WCOAResult>();
                trade.ExcTrade<IRequestEntry, Result<WCOAResult>>("WeChatOfficialService", "ctrateQRCode",
                    new WeChatCreateQcCodeReq { type = "6", source = "7", storeId = "12" }, ref rn);
                Assert.Equal("7", rn.resultCode);
                Assert.Equal("门店未开通", rn.msg);
                Assert.Null(rn.result);

                var reqs = server.Requests.ToArray();
                Assert.Equal(new[] { "/createYbCode", "/ctrateQRCode2", "/ctrateQRCode" }, reqs.Select(r => r.Path));
                var bodies = reqs.Select(r => JObject.Parse(r.Text)).ToArray();
                Assert.Equal(new[] { "2", "12", "6" }, bodies.Select(b => (string)b["type"]));
                Assert.Equal("s1", (string)bodies[1]["sessionId"]);
                Assert.Equal("7", (string)bodies[2]["source"]);
            }
        }
    }
}
