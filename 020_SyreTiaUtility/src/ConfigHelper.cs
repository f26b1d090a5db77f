/*
 * Reads and writes element text in XML files under the base directory, matching by tag name and
 * using only the first match. Reads turn any failure into "" or -1. A write adds the element under
 * the root if it is missing and turns failures into a wrapped exception.
 */
using System;
using System.Xml;

namespace SyreTia.Utility
{
    /// <summary>
    /// 读写XML配置文件的静态方法类。
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// Read once when the type is first used; file names are appended to it directly.
        /// </summary>
        private static string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 通过节点名获取XML配置文件中的值。
        /// </summary>
        public static string GetXmlConfig(string sFileName, string sNodeName)
        {
            try
            {
                string item = "";
                var doc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(baseDirectory + sFileName);
                // GetElementsByTagName searches all descendants, so an element nested at any depth
                // counts. The first one in document order is used.
                XmlNodeList list = doc.DocumentElement.GetElementsByTagName(sNodeName);
                if (list.Count != 0)
                {
                    item = list[0].InnerText;
                }

                return item;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public static int GetXmlConfigInt(string sFileName, string sNodeName)
        {
            try
            {
                int item = -1;
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(baseDirectory + sFileName);
                XmlNodeList list = doc.DocumentElement.GetElementsByTagName(sNodeName);
                if (list.Count != 0)
                {
                    // Non-numeric text throws and becomes -1, so -1 means missing, invalid or an
                    // actual stored -1.
                    item = Convert.ToInt32(list[0].InnerText);
                }

                return item;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }


        /// <summary>
        /// 修改配置文件
        /// </summary>
        /// <param name="sFileName"></param>
        /// <param name="sNodeName"></param>
        /// <param name="sValue"></param>
        public static void SetXmlConfig(string sFileName, string sNodeName, string sValue)
        {
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(baseDirectory + sFileName);
                XmlNodeList list = doc.DocumentElement.GetElementsByTagName(sNodeName);
                if (list.Count != 0)
                {
                    list[0].InnerText = sValue;
                }
                else
                {
                    // A new element goes directly under the root, even where an existing one would
                    // have been nested deeper.
                    var element = doc.CreateElement(sNodeName);
                    element.InnerText = sValue;
                    doc.DocumentElement.AppendChild(element);
                }

                // Rewrites the whole document to the same file.
                doc.Save(baseDirectory + sFileName);
            }
            catch (Exception ex)
            {
                // Keeps the original error as the inner exception.
                throw new Exception("保存配置文件失败", ex);
            }
        }
    }
}
