/*
 * Returns the MD5 digest of a string's UTF-8 bytes as 32 lowercase hex characters, with no prefix
 * added, unlike ComputeStoreHash.
 */
using System.Security.Cryptography;
using System.Text;

namespace SyreTia.Utility
{
    public class MD5Deal
    {
        /// <summary>
        /// 获取字符串的md5值
        /// </summary>
        /// <param name="strSource">源字符串</param>
        /// <returns>加密串</returns>
        public static string GetStringSourceMD5(string strSource)
        {
            using (MD5 md5 = MD5.Create())
            {
                //转换为utf-8编码的字节数组
                byte[] sourceBytes = Encoding.UTF8.GetBytes(strSource);
                //初始化加密数组
                byte[] MD5_Bytes = md5.ComputeHash(sourceBytes);
                // The 16 digest bytes need 32 characters, so a capacity of 40 avoids regrowth;
                // "x2" pads each byte to two lowercase digits, so 0x0A becomes 0a.
                StringBuilder sb = new StringBuilder(40);
                for (int i = 0; i < MD5_Bytes.Length; i++)
                {
                    sb.Append(MD5_Bytes[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }
    }
}
