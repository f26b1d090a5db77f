/*
 * Serializes objects to XML files or strings with XmlSerializer and reads them back. Every method
 * catches all exceptions, so a failure shows up only as a partial or unchanged file, a null string
 * or default(T). The forms use different encodings: files are written with StreamWriter's UTF-8
 * default, strings are produced with Encoding.Default, and Deserialize reads its string as UTF-8
 * bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace SyreTia.Utility
{
    public static class XmlConvert
    {
        public static void SerializeToXml<T>(string filePath, T obj)
        {
            try
            {
                // StreamWriter overwrites an existing file, so a failure partway through
                // serialization can leave the file partly written.
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));

                    ser.Serialize(writer, obj);
                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// 将对象序列化为Xml字符串，去掉XmlSerializer默认添加的xsd和xsi两个命名空间声明。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeToXml<T>(T obj)
        {

            string serializeXmlString = null;
            MemoryStream memoryStream = null;
            StreamWriter streamWriter = null;
            try
            {
                //序列化对象实体到内存流
                memoryStream = new MemoryStream();
                // The writer and the later GetString both use Encoding.Default, so the bytes
                // decode back into the same text, and the XML declaration names that encoding.
                streamWriter = new StreamWriter(memoryStream, System.Text.Encoding.Default);
                // A null obj throws at GetType, and the catch turns that into a null result. Using
                // the runtime type also serializes every member of a derived type.
                XmlSerializer ser = new XmlSerializer(obj.GetType());
                //删除序列化Xml默认的命名空间声明
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("", "");

                //将序列化后的对象写入Xml
                ser.Serialize(streamWriter, obj, ns);
                // Flush moves the buffered text into the memory stream before ToArray reads it;
                // without it, the string would be cut short or empty.
                streamWriter.Flush();
                
                serializeXmlString = System.Text.Encoding.Default.GetString(memoryStream.ToArray());



                streamWriter.Close();
                memoryStream.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closing again after a successful run is harmless for these stream types; the
                // finally block only matters when an exception skipped the first Close.
                try
                {
                    if (streamWriter != null)
                        streamWriter.Close();
                }
                catch { }
                try
                {
                    if (memoryStream != null)
                        memoryStream.Close();
                }
                catch { }
            }


            return serializeXmlString;
        }

        public static T DeserializeFromXml<T>(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    throw new ArgumentNullException(filePath + " not Exists");
                using (StreamReader reader = new StreamReader(filePath))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(T));
                    // A null resolver stops the reader from loading external DTDs or entities, and
                    // Significant whitespace handling drops whitespace-only nodes outside
                    // xml:space scopes.
                    var xmlReader = new System.Xml.XmlTextReader(reader)
                    {
                        XmlResolver = null,
                        WhitespaceHandling = System.Xml.WhitespaceHandling.Significant,
                        Normalization = true
                    };

                    return (T)ser.Deserialize(xmlReader);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary> 
        /// 将Xml字符串反序列化 
        /// </summary> 
        /// <typeparam name="T"></typeparam> 
        /// <param name="xmlString"></param> 
        /// <returns></returns> 
        public static T Deserialize<T>(string xmlString)
        {
            try
            {
                // The string is read as text, so the encoding named in its declaration is not
                // applied again; a null string throws here and yields default(T).
                var reader = new StringReader(xmlString);

                XmlSerializer ser = new XmlSerializer(typeof(T));
                var xmlReader = new System.Xml.XmlTextReader(reader)
                {
                    XmlResolver = null,
                    WhitespaceHandling = System.Xml.WhitespaceHandling.Significant,
                    Normalization = true
                };

                return (T)ser.Deserialize(xmlReader);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
