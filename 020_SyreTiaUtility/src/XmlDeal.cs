/*
 * Loads an XML file and reads the direct children of one element into a name-to-text dictionary.
 * It throws with a Chinese message when the file or the element is missing.
 */
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System;

namespace SyreTia.Utility
{
    public static class XmlDeal
    {
        public static XDocument GetXDocument(string fileName)
        {
            if (!File.Exists(fileName))
            {

                throw new Exception(string.Format("设备配置文件{0}不存在", fileName));

            }
            return XDocument.Load(fileName);
        }
        public static XElement GetXElement(XDocument xdoc, string elementName)
        {
            // XDocument.Element only looks at the document's root, so elementName must be the name
            // of the root element.
            XElement xElement = xdoc.Element(elementName);
            if (xElement == null)
            {
                throw new Exception("设备配置文件内容错误,找不到设备实现配置信息节点(IocFactory)");
            }
            return xElement;
        }
        public static Dictionary<string, object> GetXmlChildToDic(XElement xelement)
        {
            if (xelement == null)
                return null;
            IEnumerable<XElement> xEnumerable = xelement.Elements();
            if (xEnumerable == null)
                return null;
            Dictionary<string, object> dic = new Dictionary<string, object>();

            foreach (XElement item in xEnumerable)
            {
                // Value is the joined text of the child and all its descendants. A repeated child
                // name makes Dictionary.Add throw ArgumentException, which is not caught.
                dic.Add(item.Name.LocalName, item.Value);

            }
            return dic;

        }
    }
}
