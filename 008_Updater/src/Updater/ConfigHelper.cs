/*
 * Reads and writes single text values in XML files in the application's base directory, and
 * derives from one of them whether the updater runs as the PC type. Each call loads the file
 * again, so a value saved by SetXmlConfig is seen by the next GetXmlConfig.
 */
using System;
using System.Xml;

namespace Updater
{
    public class ConfigHelper
    {
        /// <summary>
        /// 应用程序所在路径
        /// </summary>
        private static string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        #region config获取/存储文件
        /// <summary>
        /// Returns the inner text of the first element with the tag anywhere below the root, or an
        /// empty string when none matches; load or parse failures are rethrown wrapped, with the
        /// original as inner exception.
        /// </summary>
        public static string GetXmlConfig(string sFileName, string sNodeName)
        {
            try
            {
                string m_Result = "";
                XmlDocument m_XmlDoc = new XmlDocument();

                m_XmlDoc.Load(baseDirectory + sFileName);

                XmlNodeList nodes = m_XmlDoc.DocumentElement.GetElementsByTagName(sNodeName);

                if (nodes.Count > 0)
                {
                    m_Result = nodes[0].InnerText;
                }

                return m_Result;
            }
            catch (Exception ex)
            {
                throw new Exception("读取配置文件失败", ex);
            }
        }

        /// <summary>
        /// Overwrites the first matching element's text, or appends a new child directly under the
        /// root when none exists, then saves the whole document over the same file.
        /// </summary>
        public static void SetXmlConfig(string sFileName, string sNodeName, string sValue)
        {
            try
            {
                XmlDocument m_Document = new XmlDocument();
                m_Document.Load(baseDirectory + sFileName);
                XmlNodeList m_Nodes = m_Document.DocumentElement.GetElementsByTagName(sNodeName);

                if (m_Nodes.Count > 0)
                {
                    m_Nodes[0].InnerText = sValue;
                }
                else
                {
                    XmlElement xe = m_Document.CreateElement(sNodeName);
                    xe.InnerText = sValue;
                    m_Document.DocumentElement.AppendChild(xe);
                }

                m_Document.Save(baseDirectory + sFileName);
            }
            catch (Exception ex)
            {
                throw new Exception("保存配置文件失败", ex);
            }

        }
        #endregion

        #region 自动更新过程中使用的数据
        private static int GetSoftType()
        {
            int iType;
            // A missing or non-numeric softType leaves iType at 0, so only the value 1 makes
            // IsPCType true.
            int.TryParse(GetXmlConfig("UpdateConfig.xml", "softType"), out iType);
            return iType;
        }
        public static bool IsPCType()
        {
            if (GetSoftType() == 1)
                return true;
            return false;
        }
        #endregion


    }
}
