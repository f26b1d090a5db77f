/*
 * Loads FunctionCfg.xml from Config\ServerPara under the application base directory and feeds its
 * syspara element into ParasConditionContainer. Each para element becomes a SysParaEntry and each
 * of its condition elements a ParaCondition. Only a condition whose ifValue equals the parameter's
 * current value has its item elements turned into FunItem objects, registered both globally and on
 * that condition.
 */
using SyreTia.Reflex;
using SyreTia.Utility;
using System.Collections.Generic;
using System.Linq;

namespace DradaRio.SysPara
{
    public class ReadSysParaConfig
    {
        /// <summary>
        /// 配置文件名称
        /// </summary>
        string strConfigFileName = "FunctionCfg.xml";

        /// <summary>
        /// 文件路径
        /// </summary>
        string strPath = "Config\\ServerPara\\";


        public void ReadCfgCfg()
        {
            try
            {
                //读取基础文件路径
                string strTempPath = AppDirectory.GetBaseDir(true);
                // strPath is rewritten in place, so from here on it holds the absolute folder.
                strPath = strTempPath + strPath;

                //拼接全部文件路径
                strTempPath = strPath + strConfigFileName;

                System.Xml.Linq.XDocument xdoc = XmlDeal.GetXDocument(strTempPath);
                System.Xml.Linq.XElement temXe = XmlDeal.GetXElement(xdoc, "syspara");

                //遍历节点下的所有功能项
                if (temXe.Elements("para").Count() > 0)
                {
                    foreach (System.Xml.Linq.XElement xe in temXe.Elements("para"))
                    {
                        // A failing para element is logged and skipped while the rest still load.
                        // One example is an element whose Name is null, so the dictionary rejects
                        // the key.
                        try
                        {
                            SysParaEntry sysParaItem = new SysParaEntry();
                            InstanceAnalyze.Instance.SetXmlInstance(xe, sysParaItem);
                            ParseFunContition(xe, sysParaItem);

                            ParasConditionContainer.Instance.AddSysPara(sysParaItem.Name, sysParaItem);
                        }
                        catch (System.Exception ex)
                        {
                            SyreTia.Log.PelveNo.Instance.WriteLog("ReadSysParaConfig 解析para失败 " + strTempPath, ex);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                SyreTia.Log.PelveNo.Instance.WriteLog("ReadSysParaConfig 读取" + strConfigFileName + "失败", ex);
            }
        }

        /// <summary>
        /// 解析功能子节点
        /// </summary>
        /// <param name="x">父类节点</param>
        /// <param name="sysParaItem">父类对象</param>
        void ParseFunContition(System.Xml.Linq.XElement x, SysParaEntry sysParaItem)
        {
            if (x.Elements("condition").Count() > 0)
            {
                foreach (System.Xml.Linq.XElement xc in x.Elements("condition"))
                {
                    ParaCondition conditionItem = new ParaCondition();
                    InstanceAnalyze.Instance.SetXmlInstance(xc, conditionItem);

                    //只有匹配对应的开关值，对应的按钮才会调用
                    if (string.Equals(conditionItem.ifValue, sysParaItem.ParaValue.ToString()))
                    {
                        ParseFunItem(xc, conditionItem);
                    }

                    sysParaItem.paraConditions.Add(conditionItem);
                }
            }
        }

        /// <summary>
        /// 解析功能项目
        /// </summary>
        /// <param name="x">xml节点</param>
        /// <param name="condition">父项，构造功能项树</param>
        void ParseFunItem(System.Xml.Linq.XElement x, ParaCondition condition)
        {
            //遍历节点下的所有功能项
            if (x.Elements("item").Count() > 0)
            {
                // Items is created only when at least one item element exists, so a matching
                // condition with no items also keeps Items null.
                condition.Items = new List<object>();

                foreach (System.Xml.Linq.XElement xe in x.Elements("item"))
                {
                    FunItem newFunItem = new FunItem();
                    InstanceAnalyze.Instance.SetXmlInstance(xe, newFunItem);

                    ParasConditionContainer.Instance.AddFunItem(newFunItem);
                    condition.Items.Add(newFunItem);
                }
            }
        }
    }
}
