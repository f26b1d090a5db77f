/*
 * Loads trade service settings from XML files under the application base directory. The manager
 * file's "serviceManager" element gives a shared service folder, and each child element becomes a
 * TradeServiceInfo through attribute mapping. A service that names a ConfigName gets its own file
 * read, and each node under "tradeNodes" becomes a TradeInfo keyed by command code. Init must run
 * before TradeServiceDic is read. Any exception is logged and swallowed, so the dictionary keeps
 * only the services added before the failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVETRO.Trade.Imp;
using SyreTia;
using System.Xml.Linq;
using SyreTia.Log;
using SyreTia.Utility;
using SyreTia.Reflex;

namespace LORVETRO.Trade.TradeManager
{
    public class ConfigReader
    {
        private readonly string strManagerPath = @"Config\Trade\";
        private readonly string strManagerFile = @"ServiceManager.xml";
        private string strFullPath = "";
        private string strSerPath = "";
        /// <summary>
        /// Keyed by ServiceName. Dictionary.Add throws on a duplicate name, and Init catches that,
        /// so no later service is loaded.
        /// </summary>
        internal Dictionary<string, TradeServiceInfo> TradeServiceDic = new Dictionary<string, TradeServiceInfo>();

        public void Init()
        {
            try
            {
                ReadSerConfig();
            }
            catch (System.Exception ex)
            {
                PelveNo.Instance.WriteLog(this.GetType().FullName + " error: " + ex.ToString());
            }
        }

        private void ReadSerConfig()
        {
            string baseDir = AppDirectory.GetBaseDir(true);
            strFullPath = baseDir + strManagerPath;
            string path = strFullPath + strManagerFile;

            XElement svc = XmlDeal.GetXElement(XmlDeal.GetXDocument(path), "serviceManager");
            // strSerPath must be set before the loop, because ReadTradeConfig builds each
            // service's file path from it.
            strSerPath = svc.Attribute("servicePath").Value;

            foreach (XElement ele in svc.Elements())
            {
                TradeServiceInfo tInfo = new TradeServiceInfo();
                InstanceAnalyze.Instance.SetXmlInstance(ele, tInfo);
                XElement defaultPara = ele.Elements("defaultPara").FirstOrDefault();
                // One parameter dictionary is built per service, and every trade of that service
                // gets the same instance.
                ReadTradeConfig(tInfo, XmlDeal.GetXmlChildToDic(defaultPara));
                TradeServiceDic.Add(tInfo.ServiceName, tInfo);
            }
        }

        private void ReadTradeConfig(TradeServiceInfo serInfo, Dictionary<string, object> parasDic)
        {
            // A service without ConfigName keeps an empty TradeDic, so none of its command codes
            // can be resolved.
            if (string.IsNullOrEmpty(serInfo.ConfigName))
            {
                return;
            }
            // For example, servicePath "Svc" and ConfigName "a.xml" give baseDir +
            // Config\Trade\Svc\a.xml.
            string path = strFullPath + strSerPath + @"\" + serInfo.ConfigName;

            XElement node = XmlDeal.GetXElement(XmlDeal.GetXDocument(path), "tradeNodes");
            foreach (XElement ele in node.Elements())
            {
                TradeInfo tInfo = new TradeInfo();
                InstanceAnalyze.Instance.SetXmlInstance(ele, tInfo);
                tInfo.EntryFile = serInfo.EntryFile;
                tInfo.parasDic = parasDic;
                // A duplicate CommandCode in one service file throws here, which stops loading of
                // the remaining services.
                serInfo.TradeDic.Add(tInfo.CommandCode, tInfo);
            }
        }

    }
}
