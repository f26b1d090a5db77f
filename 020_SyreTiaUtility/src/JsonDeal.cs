/*
 * Converts between objects and JSON text with DataContractJsonSerializer, so T must be
 * serialisable by that serializer; serializer errors reach the caller.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace SyreTia.Utility
{
    public static class JsonDeal
    {
        /// <summary>
        /// json转对象
        /// </summary>
        public static T JsonToObject<T>(string jsonstr)
        {
            // The text is encoded as UTF-16 (Encoding.Unicode), which the serializer's reader
            // detects; a null jsonstr throws here.
            using (MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(jsonstr)))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// 对象转json
        /// </summary>
        public static string ObjectToJson<T>(T obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                serializer.WriteObject(stream, obj);

                // WriteObject emits UTF-8, so decoding with UTF8 restores the text.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
