using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LORVETRO.APP.IocFactory;
using LORVETRO.Trade.Interface;

namespace Tests.TestSupport
{
    /// <summary>
    /// Joins the trade layer as the program does (IoC key TradeModule/tradeService → TradeManager), for tests.
    /// When the output has no Config/Trade yet, writes a minimal one holding the commands the tests use.
    /// </summary>
    public static class TradeSetup
    {
        private const string Manager = "<serviceManager servicePath=\"Services\">"
            + "<service ServiceName=\"GetRemoteServerTimeService\" ServerUrl=\"\" ConfigName=\"GetRemoteServerTimeService.xml\" EntryFile=\"\"/>"
            + "</serviceManager>";
        private const string TimeService = "<tradeNodes><trade CommandCode=\"timeCalibration\" Url=\"timeCalibration\" Protocl=\"post\" TimeOut=\"5\"/></tradeNodes>";

        public static ITradeServerConfig Trade()
        {
            string dir = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Config", "Trade");
            if (!File.Exists(Path.Combine(dir, "ServiceManager.xml")))
            {
                Directory.CreateDirectory(Path.Combine(dir, "Services"));
                File.WriteAllText(Path.Combine(dir, "ServiceManager.xml"), Manager);
                File.WriteAllText(Path.Combine(dir, "Services", "GetRemoteServerTimeService.xml"), TimeService);
            }
            Type infoType = typeof(BuildFactory).Assembly.GetType("LORVETRO.APP.IocFactory.InstanceInfo");
            object info = Activator.CreateInstance(infoType, true);
            infoType.GetProperty("ClassFullName").SetValue(info, "LORVETRO.Trade.TradeManager.TradeManager");
            infoType.GetProperty("AssembleName").SetValue(info, "JalriNix");
            var dic = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), infoType));
            dic.Add("tradeService", info);
            typeof(BuildFactory).GetMethod("AddInstanceInfoDic", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(BuildFactory.Instance, new object[] { "TradeModule", dic });
            return (ITradeServerConfig)TradeIocFactory.GetTradeServiceInstance(false);
        }
    }
}
