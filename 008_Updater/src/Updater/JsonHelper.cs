/*
 * Converts objects to and from JSON with DataContractJsonSerializer, either through files or
 * through strings. Every method catches its own exceptions and logs them. Failure is reported by
 * returning false, null or the type's default instead of throwing, so callers must check the
 * result.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Updater
{
    public class JsonHelper
    {
        /// <summary>
        /// 直接通过保存到json文件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool SaveObjectToFile<T>(string fileName, T data)
        {
            UpdateLog.GetLog().WriteLog("保存到json文件:" + fileName);
            try
            {
                // Serializing to memory first means that a type which cannot be serialized fails
                // before the existing file is deleted.
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
                MemoryStream stream = new MemoryStream();
                json.WriteObject(stream, data);

                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    // GetBuffer can be longer than the data written, so only stream.Length bytes
                    // are copied.
                    fileStream.Write(stream.GetBuffer(), 0, (int)stream.Length);
                }

                return true;
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog("保存对象到json文件失败：", ex);

                return false;
            }
        }

        /// <summary>
        /// 从json文件中读取对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool ReadObjectFromFile<T>(string fileName, ref T data)
        {
            try
            {
                // A missing file is thrown and caught below like any other error, so it ends in a
                // log entry and false.
                if (!File.Exists(fileName))
                {
                    throw new Exception("文件不存在");
                }

                byte[] buff;
                using (var fi = File.OpenRead(fileName))
                {
                    buff = new byte[fi.Length];
                    fi.Read(buff, 0, (int)fi.Length);
                }

                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
                MemoryStream stream = new MemoryStream(buff);
                // data is only assigned on success; on any failure the caller's value is left as
                // it was.
                data = (T)json.ReadObject(stream);
                stream.Close();
                return true;
            }
            catch (Exception ex)
            {
                UpdateLog.GetLog().WriteLog("从json文件读取对象失败：", ex);
                return false;
            }
        }
        
        /// <summary>
        /// 对象转换为Json字符串
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="obj">待转换对象</param>
        /// <param name="encoding">编码</param>
        /// <returns>Json字符串</returns>
        public static string Serialize<T>(T obj, Encoding encoding)
        {
            // A null object gives null without logging, the same result as a failed conversion.
            if (obj == null)
            {
                return null;
            }
            try
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    json.WriteObject(memoryStream, obj);
                    // The serializer writes UTF-8, so the encoding passed in decides how those
                    // bytes are read back into text.
                    return encoding.GetString(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                }
            }
            catch(Exception ex)
            {
                UpdateLog.GetLog().WriteLog("从json文件读取对象失败：", ex);
                return null;
            }
        }

        /// <summary>
        /// 根据json字符串生成对象
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="json">json字符串</param>
        /// <param name="encoding">编码</param>
        /// <returns>转换后对象</returns>
        public static T Deserialize<T>(string json, Encoding encoding)
        {
            try
            {
                // Null or empty input returns default(T), which callers cannot tell apart from a
                // failed parse.
                if (string.IsNullOrEmpty(json))
                {
                    return default(T);
                }
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                // The string is turned into bytes with the given encoding before the serializer
                // reads them.
                using (MemoryStream memoryStream = new System.IO.MemoryStream(encoding.GetBytes(json)))
                {
                    return (T)serializer.ReadObject(memoryStream);
                }
            }
            catch(Exception ex)
            {
                UpdateLog.GetLog().WriteLog("从json文件读取对象失败：", ex);
                return default(T);
            }
        }
    }
}
