/*
 * Produces MD5 digests as uppercase hex strings. Compute puts the HEAD bytes in front of the input
 * and hashes the joined array with one shared MD5 instance. It then turns the 16-byte hash into 32
 * hex characters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace Updater
{
    public class EncryptHelper
    {
        /// <summary>
        /// sign加密秘钥
        /// </summary>
        public static byte[] HEAD = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        /// <summary>
        /// 转换char
        /// </summary>
        private static char[] HEX_CHARS = new char[] { '0', '1', '2', '3', '4', '5','6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// MD5
        /// </summary>
        private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

        /// <summary>
        /// byte[] 转换成 string
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static string BytesToString(byte[] bytes)
        {
            var hexChars = new char[bytes.Length * 2];
            for (var i = 0; i < bytes.Length; i++) {
                // Writes the high nibble first, e.g. byte 0x3A becomes '3' then 'A'.
                hexChars[2 * i] = HEX_CHARS[(bytes[i] >> 4) & 0x0f];
                hexChars[2 * i + 1] = HEX_CHARS[bytes[i] & 0x0f];
            }
            return new String(hexChars);
        }

        /// <summary>
        /// 合并两个byte[] 数组
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private static byte[] Apend(byte[] first, byte[] second)
        {
            // The result is first followed by second, so the HEAD prefix gives a different digest
            // than hashing the input alone.
            byte[] c = new byte[first.Length + second.Length];
            first.CopyTo(c, 0);
            second.CopyTo(c, first.Length);
            return c;
        }

        /// <summary>
        /// 计算md5值
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Compute(string str)
        {
            // The text is encoded as UTF-8 before hashing, so the same string always gives the
            // same digest.
            return Compute(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// 计算md5值
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string Compute(byte[] bytes)
        {
            return BytesToString(md5.ComputeHash(Apend(HEAD, bytes)));
        }
    }

}
