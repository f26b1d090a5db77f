using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using LORVETRO.APP.IocFactory;
using LORVETRO.Trade.ComplianceImp;
using LORVETRO.Trade.Imp;
using LORVETRO.Trade.Interface;
using SyreTia.Reflex;

namespace Tests.TestSupport
{
    /// <summary>
    /// Stands in for the entry assembly. In the kiosk the entry assembly is the program itself, and
    /// InstanceFactory (032) builds every class named with an empty file/assembly name from
    /// Assembly.GetEntryAssembly(): the trade Imps (TradeImpType, cached per class name) and the request
    /// entries (ReqEntry, built anew on each call from the service's EntryFile, empty = entry assembly).
    /// Under the xunit runner the entry assembly is the runner, and Mono offers no way to set it.
    /// So, once, after IocManager.Init:
    /// 1) every TradeImpType named in the shipped Config/Trade/Services/*.xml is created from the program's
    ///    assembly and put into InstanceFactory's private cache, exactly where the first CreateInstance
    ///    would put it (the token is set meanwhile so the token Imps' constructors make no call);
    /// 2) for the request entries, each loaded service's EntryFile names the program's file.
    /// </summary>
    public static class ProgramEntry
    {
        private static bool done;

        public static object Trade()
        {
            if (!done)
            {
                done = true;
                Install();
            }
            return TradeIocFactory.GetTradeServiceInstance();
        }

        /// <summary>
        /// Points a service at a test listener as MainWindow.GetUrlInfo does. SetTradeServiceUrl only fills an
        /// empty address, and the TradeManager singleton outlives each test, so the earlier test's address is
        /// cleared first.
        /// </summary>
        public static ITradeInterface Point(string service, string url)
        {
            object manager = Trade();
            Services(manager)[service].ServerUrl = "";
            ((ITradeServerConfig)manager).SetTradeServiceUrl(service, url);
            return (ITradeInterface)manager;
        }

        private static Dictionary<string, TradeServiceInfo> Services(object manager)
        {
            return (Dictionary<string, TradeServiceInfo>)manager.GetType()
                .GetField("TradeServiceDic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        }

        private static void Install()
        {
            IocManager.Instance.Init();
            Assembly program = typeof(TradeImpBase).Assembly;
            var cache = (Dictionary<string, object>)typeof(InstanceFactory)
                .GetField("instanceCatch", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(InstanceFactory.Instance);
            string dir = AppDomain.CurrentDomain.BaseDirectory + "Config/Trade/Services";
            var imps = Directory.GetFiles(dir, "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements())
                .Select(e => (string)e.Attribute("TradeImpType"))
                .Where(t => !string.IsNullOrEmpty(t)).Distinct();
            string token = ComplianceTradeConstData.tokenValue;
            ComplianceTradeConstData.tokenValue = "stand-in";
            foreach (string imp in imps)
                if (!cache.ContainsKey(imp))
                    cache.Add(imp, Activator.CreateInstance(program.GetType(imp, true), true));
            ComplianceTradeConstData.tokenValue = token;

            object manager = TradeIocFactory.GetTradeServiceInstance();
            foreach (TradeServiceInfo s in Services(manager).Values)
                if (string.IsNullOrEmpty(s.EntryFile)) s.EntryFile = Path.GetFileName(program.Location);
        }
    }
}
